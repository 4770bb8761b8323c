/*
 * Base for interactions that fire on a reaction event: each subclass picks the event by
 * subscribing the given callback in Attach.
 */
using UnityEngine;

namespace CrimeLab
{
	public abstract class ReactionInteraction : Interaction 
	{
		[SerializeField]
		private Reaction m_reaction;

		protected abstract void Attach (Reaction r, System.Action a);
		
		private void Start()
		{
			// If no reaction is assigned, nothing subscribes and this never fires.
			if (m_reaction != null)
			{
				System.Action a = delegate {
					Fire();
				};
				Attach(m_reaction, a);
			}
		}
	}
}
