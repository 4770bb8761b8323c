/*
 * Fires this interaction when the inventory manager reports an added item that matches m_item. The
 * handler is kept so OnDestroy can remove it.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
	public class NoKnowledgeInteraction : Interaction
	{
		public InventoryItem m_item;
		private Action<InventoryItem> m_itemAdded;

		public void Start()
		{
			// Unity's == on objects compares instances, so the overridden name-based Equals plays
			// no part in this match.
			GameSpecificGlobals.GameGlobals.m_inventoryManager.ItemAddedEvent += m_itemAdded = delegate(InventoryItem item) {
				if (item == m_item)
					Fire ();
			};
		}

		private void OnDestroy()
		{
			if (GameSpecificGlobals.GameGlobals != null && GameSpecificGlobals.GameGlobals.m_inventoryManager != null)
				GameSpecificGlobals.GameGlobals.m_inventoryManager.ItemAddedEvent -= m_itemAdded;
		}
	}
}
