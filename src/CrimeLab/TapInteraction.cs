/*
 * Fires on the press-down only, never on release, and only while CanInteract is true.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab
{
	public class TapInteraction : InputInteraction
	{
		private void OnPress(bool pressed)
		{
			if (pressed && CanInteract)
			{
				Fire();
			}
		}
	}
}
