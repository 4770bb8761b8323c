/*
 * Makes the inherited Fire public so callers can trigger this interaction directly.
 */
using UnityEngine;

namespace CrimeLab
{
	public class ManualInteraction : Interaction
	{
		public new void Fire()
		{
			base.Fire ();
		}
	}
}
