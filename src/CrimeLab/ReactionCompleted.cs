/*
 * Fires this interaction whenever the assigned reaction raises Completed.
 */
using UnityEngine;

namespace CrimeLab
{
	public class ReactionCompleted : ReactionInteraction
	{
		protected override void Attach (Reaction r, System.Action a)
		{
			r.Completed += a;
		}
	}
}
