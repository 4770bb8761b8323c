/*
 * Acts as a logical OR: it fires whenever any one of a set of other interactions fires. On Start
 * it merges the interactions on direct children, if that option is on, with the inspector list. It
 * then subscribes to each one's Interacted event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab
{
	public class ORInteraction : Interaction
	{
		[SerializeField]
		private List<Interaction> m_interactions;
		[SerializeField]
		private bool m_autoCollectInteractionsInChildren = true;

		public void Start()
		{
			// A set makes an interaction found in both sources subscribe only once, so one trigger
			// cannot fire this twice.
			HashSet<Interaction> interactions = new HashSet<Interaction>();

			if (m_autoCollectInteractionsInChildren)
			{
				Interaction[] childInteractions = GetComponentsInChildren<Interaction>();
				foreach (Interaction interaction in childInteractions)
				{
					// GetComponentsInChildren also returns this object's own components and deeper
					// descendants, and only immediate children pass this test.
					bool isInteractionAChildOfThis = (interaction.transform.parent == this.transform);
					if (!isInteractionAChildOfThis)
					{
						continue;
					}
					
					interactions.Add(interaction);
				}
			}

			foreach(Interaction interaction in m_interactions)
			{
				interactions.Add (interaction);
			}
			

			foreach(Interaction interaction in interactions)
			{
				// The per-iteration copy gives each delegate its own captured variable, so the log
				// names the interaction that actually fired.
				Interaction i = interaction;
				i.Interacted += delegate{ 
					Belviro.Logging.Log(string.Format("ORInteraction \"{0}\" triggered by \"{1}\"", gameObject.name, i.gameObject.name));
					Fire();
				};
			}
		}
	}
}
