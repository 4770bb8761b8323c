/*
 * Keeps the player's list of inventory items. Items can be added from the scene, in batches or
 * silently from a save, and removed when they go back to the scene or are destroyed. Each add path
 * checks membership first, so an item is held at most once, and each path raises its own event so
 * listeners can react differently. Removal events carry the item's slot index and fire before the
 * item is taken out. Through IObjectCapture the list is saved as IDs looked up in the persistent
 * inventory data and rebuilt from those IDs on load.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Belviro.SceneCapture;

namespace CrimeLab {
    [RequireComponent(typeof(InventoryItemView))]
    public class InventoryManager : MonoBehaviour, IObjectCapture {
        [SerializeField]
        private PersistentInventoryData m_persistentInvReference;
        /// <summary>
        /// Created in Awake if still null, so calls made from other components' Start find a list.
        /// </summary>
        private List<InventoryItem> m_inventory;
        [SerializeField]
        private FabricEventsReaction m_pickupObjectSound;
        /// <summary>
        /// Buffer of item IDs shared by save and load. It is resized to the list length on save and
        /// overwritten by the reader on load.
        /// </summary>
        private int[] m_ItemIDCache;

        public event Action<int> ItemToSceneEvent;
        public event Action<int> ItemDestroyedEvent;
        public event Action<InventoryItem> ItemAddedEvent;
        public event Action<InventoryItem> ItemAddedSilentEvent;
        public event Action<InventoryItem> AlreadyContainsEvent;

        public InventoryItemView View { get; private set; }
        public int InventoryCount { get { return m_inventory.Count; } }
        /// <summary>
        /// Out-of-range reads give null instead of throwing, and out-of-range writes are ignored.
        /// For a 3-item list, this[3] is null and this[-1] = x does nothing.
        /// </summary>
        public InventoryItem this[int index] {
            get { return m_inventory.Count > 0 && index >= 0 && index < m_inventory.Count ? m_inventory[index] : null; }
            set { if (index >= 0 && index < m_inventory.Count) { m_inventory[index] = value; } }
        }

        public bool ContainsItem(InventoryItem item) {
            return m_inventory.Contains(item);
        }

        /// <summary>
        /// Returns -1 when the item is not held.
        /// </summary>
        public int ContainsItemIndex(InventoryItem item) {
            return m_inventory.FindIndex(x => x == item);
        }

        private void Awake() {
            if (m_inventory == null) {
                m_inventory = new List<InventoryItem>();
            }
        }

        // Use this for initialization
        void Start() {
            View = GetComponent<InventoryItemView>();
        }

        /// <summary>
        /// Adds without the pickup sound or ItemAddedEvent, for rebuilding from a save. Returns
        /// true when the item was already held and so was not added again.
        /// </summary>
        public bool SilentAddFromLoad(InventoryItem item) {
            bool contained = ContainsItem(item);
            if (!contained) {
                m_inventory.Add(item);
                if (ItemAddedSilentEvent != null) {
                    ItemAddedSilentEvent(item);
                }
            }
            return contained;
        }

        /// <summary>
        /// Goes through AddFromInventory, so ItemToSceneEvent still fires with the item's index
        /// before it is removed.
        /// </summary>
        public void SilentRemoveFromLoad(InventoryItem item) {
            AddFromInventory(item);
        }

        /// <summary>
        /// Returns true, and plays the pickup sound once, if at least one item was new. Three items
        /// with two already held give containedCount 2 &lt; 3, so true; three already held give 3,
        /// so false. A duplicate inside the list is added once, since later copies find the first.
        /// </summary>
        public bool AddMultiple(List<InventoryItem> items) {
            var containedCount = 0;

            foreach (InventoryItem item in items) {
                InventoryItem newItem = item;
                if (!ContainsItem(newItem)) {
                    m_inventory.Add(newItem);
                    if (ItemAddedEvent != null) {
                        ItemAddedEvent(newItem);
                    }
                } else {
                    containedCount++;
                    if (AlreadyContainsEvent != null) {
                        AlreadyContainsEvent(newItem);
                    }
                }
            }

            if (containedCount < items.Count) {
                if (m_pickupObjectSound != null) {
                    StartCoroutine(m_pickupObjectSound.React());
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the item was newly added; the sound starts before the add and the
        /// event.
        /// </summary>
        public bool AddFromScene(InventoryItem item) {
            bool contained = ContainsItem(item);
            if (!contained) {
                if (m_pickupObjectSound != null) {
                    StartCoroutine(m_pickupObjectSound.React());
                }
                m_inventory.Add(item);
                if (ItemAddedEvent != null) {
                    ItemAddedEvent(item);
                }
                return true;
            } else {
                Belviro.Logging.Log("ALREADY HAVE ITEM " + item.name);
                if (AlreadyContainsEvent != null) {
                    AlreadyContainsEvent(item);
                }
            }
            return false;
        }

        /// <summary>
        /// Listeners get the slot index before removal, or -1 if the item is not held. The scene is
        /// then saved.
        /// </summary>
        public void DestroyItem(InventoryItem item) {
            int index = m_inventory.FindIndex(x => x == item);

            if (ItemDestroyedEvent != null) {
                ItemDestroyedEvent(index);
            }

            CleanItemSlot(item);
            SceneCapture.SaveScene();
        }

        public void AddFromInventory(InventoryItem item) {
            int index = m_inventory.FindIndex(x => x == item);

            if (ItemToSceneEvent != null) {
                ItemToSceneEvent(index);
            }

            CleanItemSlot(item);
        }

        public void CleanItemSlot(InventoryItem item) {
            m_inventory.Remove(item);
        }

        /// <summary>
        /// Writes IDs in list order, so the saved array matches inventory order.
        /// </summary>
        public int OnCaptureSave(CaptureWriter saver) {
            Array.Resize(ref m_ItemIDCache, m_inventory.Count);

            for (int i = 0; i < m_ItemIDCache.Length; ++i) {
                m_ItemIDCache[i] = m_persistentInvReference.GetID(m_inventory[i]);
            }
            saver.SaveArray("items", ref m_ItemIDCache);
            return 0;
        }

        /// <summary>
        /// IDs already present are skipped by the membership check, so loading on top of existing
        /// items adds only the missing ones.
        /// </summary>
        public void OnCaptureLoad(CaptureReader loader, int version) {
            loader.LoadArray("items", ref m_ItemIDCache);

            foreach (int id in m_ItemIDCache) {
                SilentAddFromLoad(m_persistentInvReference.GetItem(id));
            }
        }
    }
}
