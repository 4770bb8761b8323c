using UnityEngine;

namespace CrimeLab
{
	public class NoKnowledgeInteraction : Interaction
	{
		public InventoryItem m_item;

		public void Start()
		{
			GameSpecificGlobals.GameGlobals.m_inventoryManager.ItemAddedEvent += delegate(InventoryItem item) {
				if (item == m_item)
					Fire ();
			};
		}
	}
}
