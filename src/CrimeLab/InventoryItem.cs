using UnityEngine;

namespace CrimeLab
{
	public class InventoryItem : ScriptableObject 
	{
		public short m_uid = 0; //unique! never change this value. 
		public bool m_dontStoreInInventory;
		
		public Texture2D m_itemTexture; 
		public string m_itemDescription = "ITEM";
		public bool m_isAKey;
		[HideInInspector]
		public int inventoryIndex = -1; //Used in the inventory manager to automatically set the index in the inventory once added.

		// This is here purely so player data (only data thing in INV) can use Dictionary to track items picked up
		public override bool Equals(object item)
		{	// "*" character added into inv name in inspector to match add/pickup methods string.constains

			// Equal when names match or either name contains "*", so a "*" item equals every
			// InventoryItem and equality is not transitive; null and non-items never match.
			if((item as InventoryItem) != null && ((item as InventoryItem).name == this.name || (item as InventoryItem).name.Contains("*") || this.name.Contains("*")))
				return true;
			else
				return false;
		}

		public override int GetHashCode()
		{
			// one code for all, as a "*" name equals every other
			return 0;
		}
	}	
}
