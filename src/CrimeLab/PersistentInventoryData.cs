using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab
{
    /// <summary>
    /// Persistent data for the players inventory.
    /// </summary>
    public class PersistentInventoryData : ScriptableObject
    {

        /// <summary>
        /// Stores inventory item information.
        /// </summary>
        [SerializeField]
        private List<InventoryItem> m_items;

        /// <summary>
        /// Returns the id of an item in the inventory.
        /// </summary>
        public int GetID(InventoryItem item)
        {
            return m_items.FindIndex(x => x == item);
        }

        /// <summary>
        /// Returns an inventory item based on an id.
        /// </summary>
        public InventoryItem GetItem(int id)
        {
            return m_items[id];
        }
    }
}
