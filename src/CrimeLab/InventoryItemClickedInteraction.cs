/*
 * Fires when the inventory view reports selection of the configured item. Start polls each frame
 * until the global inventory manager exists and then subscribes, and later disable and enable
 * calls unsubscribe and resubscribe.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	public class InventoryItemClickedInteraction : Interaction
	{
		[UnityEngine.SerializeField]
		private InventoryItem m_item;
		
		private InventoryManager m_manager;
		

		private IEnumerator Start()
		{
			while (m_manager == null)
			{
				m_manager = GameSpecificGlobals.GameGlobals.m_inventoryManager;
				yield return null;
			}
			m_manager.View.m_itemSelected += OnItemClick;
		}

		private void OnEnable()
		{
			// On the first enable the manager is still unset, so Start makes the first
			// subscription instead.
			if (m_manager == null)
				return;

			m_manager.View.m_itemSelected += OnItemClick;
		}

		private void OnDisable()
		{
			if (m_manager == null)
				return;

			m_manager.View.m_itemSelected -= OnItemClick;
		}
		private void OnItemClick(InventoryItem item)
		{
			if (item == m_item)
			{
				Belviro.Logging.Log(string.Format("Firing interaction from click on {0}", item.name));
				Fire();
			}
		}
	}
}
