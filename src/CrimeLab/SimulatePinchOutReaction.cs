using UnityEngine;
using System.Collections.Generic;
using System.Collections;


namespace CrimeLab
{
    public class SimulatePinchOutReaction : Reaction
    {
		NavigationManager m_navManager;
		
		// for automatically pinching-out
        [SerializeField]
        private bool m_alwaysPinch;

		void Start()
		{
			base.Start();
			m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
		}

        protected override IEnumerator _React()
        {
			// we don't want this to happen automatically from the StartReaction script
			// because the delay to walk to an arbitrary point will break the transition.
			// we need it to look like the player zoomed out when the point is an evidence inspection point
			if (m_alwaysPinch)
			{
				m_navManager.PinchOut(true);
			}
			else if (m_navManager.CurrentCameraPoint is EvidenceInspectionPointBehaviour)
			{
				m_navManager.PinchOut(true);
			}

            yield return null;
        }
    }
}
