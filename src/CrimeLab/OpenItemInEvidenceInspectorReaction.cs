/*
 * Asks the inventory item view to open the configured item when fired, if the item is present,
 * then completes after one frame.
 */
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	public class OpenItemInEvidenceInspectorReaction : Reaction 
	{
		[SerializeField]
		InventoryItemView m_inventoryView;
		
		[SerializeField]
		InventoryItem m_item;
		
		
		void Start()
		{
			base.Start();
		}
		
		
		protected override IEnumerator _React()
		{
			m_inventoryView.OpenItemIfPresent( m_item );
			yield return null;
		}
		
	}
}
