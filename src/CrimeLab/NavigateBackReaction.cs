/*
 * Navigates back to the parent camera point of the current one when fired. If the current point's
 * transform parent has no camera point, nothing moves.
 */
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	public class NavigateBackReaction : Reaction
	{
		
		NavigationManager m_navManager;
		
		void Start()
		{
			base.Start();
			m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
		}
		
		protected override IEnumerator _React()
		{
			CameraPointBehaviour currentPoint = m_navManager.CurrentCameraPoint;
			CameraPointBehaviour parent = currentPoint.transform.parent.GetComponent<CameraPointBehaviour>();
			if (parent != null)
			{
				m_navManager.AutoMoveTo(parent, true, false, null);
			}
			yield return null;
		}
		

	}
}
