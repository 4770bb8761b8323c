/*
 * Subscribes to clicks on a given collider's game object and turns each allowed click into a fired
 * interaction.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
	public class ClickInteractionBase : InputInteraction
	{
		protected void SetupCollider(Collider target)
		{
			// A null collider is rejected at setup with an exception naming this object.
			if (target == null)
			{
				throw new System.ApplicationException(string.Format("Null Collider target for \"{0}\""
					, base.name));
			}

			var uiel = UIEventListener.Get(target.gameObject);
			uiel.onClick += (GameObject g) =>
			{
				if (this.enabled == false)
					return;
				
				if (target.gameObject.activeInHierarchy == false)
					return;

				if (CanInteract == false)
					return;
				
				Fire();
			};
		}
	}
}
