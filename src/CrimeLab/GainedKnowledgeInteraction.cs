/*
 * Fires once the inventory reports every item of the list being added in list order, keeping
 * progress in an index that the add handler advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	public class GainedKnowledgeInteraction : Interaction
	{
		public List<InventoryItem> m_itemsInOrder;
		private int m_currentItem;
		private Action<InventoryItem> m_itemAdded;

		public void Start()
		{
			GameSpecificGlobals.GameGlobals.m_inventoryManager.ItemAddedEvent += m_itemAdded = (item) =>
			{
				if (m_currentItem >= m_itemsInOrder.Count)
					return;

				// Out-of-order items are skipped without resetting progress: with [A, B], adding
				// A, C, B fires on B. An empty list never fires.
				if (item == m_itemsInOrder[m_currentItem])
				{
					m_currentItem++;
					if (m_currentItem == m_itemsInOrder.Count)
					{
						Fire();
					}
				}
			};
		}

		private void OnDestroy()
		{
			if (GameSpecificGlobals.GameGlobals != null && GameSpecificGlobals.GameGlobals.m_inventoryManager != null)
				GameSpecificGlobals.GameGlobals.m_inventoryManager.ItemAddedEvent -= m_itemAdded;
		}
	}
}
