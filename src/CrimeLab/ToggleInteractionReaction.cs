/*
 * Controls whether the interactions found in children of the listed objects can be used. Start
 * gathers every IInteraction under each object and disables it. Firing then toggles, enables or
 * disables them all, with toggle taking priority over on, and on over off.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
    public class ToggleInteractionReaction : Reaction
    {
		[SerializeField]
		GameObject[] m_gameObjectsWithInteractions;
		
		List<IInteraction> m_interactions;

        [SerializeField]
        bool m_setOn;

        [SerializeField]
        bool m_setOff;

        [SerializeField]
        bool m_toggle;


        void Start()
        {
            base.Start();

			m_interactions = new List<IInteraction> ();
			foreach (var obj in m_gameObjectsWithInteractions)
			{
				var requiredInteraction = obj;
				foreach (object interaction in requiredInteraction.GetInterfacesInChildren<IInteraction>())
				{
					var requiredBehaviour = interaction as IInteraction;
					requiredBehaviour.CanInteract = false;

                    m_interactions.Add(requiredBehaviour);
				}
			}
        }

        protected override IEnumerator _React()
        {
			foreach (var behaviour in m_interactions)
            {
				// Cast to InputInteraction, so every gathered interaction must be of that type or
				// the cast throws.
				var triggerable = (InputInteraction)behaviour;

                if (m_toggle)
                {
                    triggerable.CanInteract = !triggerable.CanInteract;
                }
                else if (m_setOn)
                {
                    triggerable.CanInteract = true;
                }
                else if (m_setOff)
                {
                        triggerable.CanInteract = false;
                }
            }
            yield return null;
        }
    }
}
