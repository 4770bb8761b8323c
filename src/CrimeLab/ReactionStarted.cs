/*
 * Fires this interaction whenever the assigned reaction raises Started.
 */
using UnityEngine;

namespace CrimeLab
{
	public class ReactionStarted : ReactionInteraction
	{
		protected override void Attach (Reaction r, System.Action a)
		{
			r.Started += a;
		}
	}
}
