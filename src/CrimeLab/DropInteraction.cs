using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// This is the primary interaction behaviour for dropping items to perform actions.
	/// </summary>
	public class DropInteraction : InputInteraction
	{
		/// <summary>
		/// Indicates if the user has dropped a key.
		/// </summary>
		public event Action<InventoryItem> KeyDropped;

		public virtual void Dropped(InventoryItem key)
		{	
			if(CanInteract == true)
				Fire();

			if (KeyDropped != null)
				KeyDropped(key);
		}
	}
}
