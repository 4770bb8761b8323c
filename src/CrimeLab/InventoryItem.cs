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
		{
			if((item as InventoryItem) != null && (item as InventoryItem).name == this.name)
				return true;
			else
				return false;
		}

		public override int GetHashCode()
		{
			return (this.name.GetHashCode());
		}
	}	
}
