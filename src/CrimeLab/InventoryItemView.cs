/*
 * Shows the inventory as a vertical column of item icons and lets the player drag an icon onto a
 * scene object to use it. Start subscribes to the inventory manager's add, silent-add, to-scene
 * and destroyed events so the column follows the inventory, and OnDestroy removes those handlers.
 * A press records the selected index and disables navigation. While the drag is held, OverSocket
 * tracks the hovered object and plays a correct or incorrect cue once per hover. ItemWasDropped
 * then offers the item to that object's ItemDropInteraction or Socket and removes it from the
 * inventory on success. Each slot's m_itemIndex is its position in itemSlots, and removals keep
 * this in step by shifting the later indices down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Belviro;

namespace CrimeLab {
    public class InventoryItemView : MonoBehaviour {
        public LayerMask m_dropLayerMask;

        private GameObject m_currentInventoryItemGO;
        public List<UITexture> itemSlots;
        public float m_padding = 5f;
        [SerializeField]
        private FabricEventsReaction m_itemTouched;
        [SerializeField]
        private FabricEventsReaction m_itemOverSocket;
        [SerializeField]
        private FabricEventsReaction m_itemOverIncorrectSocket;
        [SerializeField]
        private FabricEventsReaction m_itemDroppedOnCorrectSocket;
        [SerializeField]
        private FabricEventsReaction m_itemReturnedToUI;

        public GameObject m_inventoryItemPrefab;
        private GameObject m_currentLockObject;

        [SerializeField]
        private UIWidget m_inventoryContainer;
        [SerializeField]
        private UIWidget m_inventoryItemSpawnPoint;

        /// <summary>
        /// Set once a hover cue plays, so repeated OverSocket calls during one hover play at most
        /// one cue until the hover ends or the item is dropped.
        /// </summary>
        private bool m_playedActiveSocketSound;
        /// <summary>
        /// Inventory index of the item being dragged; set on press and read by OverSocket and
        /// ItemWasDropped to fetch the item from the inventory manager.
        /// </summary>
        private int m_selectedIndex;
        /// <summary>
        /// Vertical step between slots: the spawn point's height plus m_padding, recomputed before
        /// every add and remove.
        /// </summary>
        private float m_currentItemDimemsions;
        private InventoryManager m_inventoryManager;
        private CameraManager m_cameraManager;
        public int m_maxItems = 5;
        private InventoryItem m_currentSelectedItem;

        [SerializeField]
        private InventoryItemDescriptionBox m_descBoxPrefab;
        private InventoryItemDescriptionBox m_currentDescBox;

        [SerializeField]
        private Transform m_itemBoxDescRoot;
        [SerializeField]
        private InventoryStateListener m_stateListener;
        private NavigationManager m_navManager;
        /// <summary>
        /// Handle returned by NavigationManager.RequestDisable on press; disposing it on drop ends
        /// the navigation lock.
        /// </summary>
        private IDisposable m_navDisposable;
        /// <summary>
        /// Slot currently held down, so ReleaseIfHaveSelected can force a drop; it is cleared at
        /// the start of ItemWasDropped.
        /// </summary>
        private InventoryUIInteract m_selectedUIInteraction;

        /// <summary>
        /// Raised by ItemWasSelected with the inventory item behind the tapped slot.
        /// </summary>
        public event Action<InventoryItem> m_itemSelected;

        private void Awake() {
            itemSlots = new List<UITexture>();
        }

        // Use this for initialization
        private void Start() {

            m_inventoryManager = GameSpecificGlobals.GameGlobals.m_inventoryManager;
            m_cameraManager = GameSpecificGlobals.GameGlobals.m_cameraManager;

            m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
            // Replaces the serialized listener with whichever InventoryStateListener is found in
            // the scene.
            m_stateListener = FindObjectOfType<InventoryStateListener>();

            // The silent path adds a slot without opening the panel or showing a description box.
            m_inventoryManager.ItemAddedSilentEvent += SilentAddToSlot;
            m_inventoryManager.ItemAddedEvent += AddToItemSlot;
            m_inventoryManager.ItemToSceneEvent += RemoveFromItemSlot;
            // Moving an item into the scene and destroying it both remove its slot by index.
            m_inventoryManager.ItemDestroyedEvent += RemoveFromItemSlot;
        }

        void OnDestroy() {
            m_inventoryManager.ItemAddedSilentEvent -= SilentAddToSlot;
            m_inventoryManager.ItemAddedEvent -= AddToItemSlot;
            m_inventoryManager.ItemToSceneEvent -= RemoveFromItemSlot;
            m_inventoryManager.ItemDestroyedEvent -= RemoveFromItemSlot;
        }

        public IEnumerator ReturnToMain() {
            m_cameraManager.SetActiveCamera(m_cameraManager.m_mainCamera);
            yield return null;
        }

        /// <summary>
        /// The slot index is the first run of digits in the object name minus one, matching the
        /// one-based names set in AddItem; for example "Item3" gives 2. A name with no digits makes
        /// int.Parse throw.
        /// </summary>
        private int GetSelectedItemIndex(GameObject gameObj) {
            return int.Parse(Regex.Match(gameObj.name, @"\d+").Value) - 1;
        }

        /// <summary>
        /// Receives the object under the dragged item, or null when there is none; null clears the
        /// hover target and re-arms the cue.
        /// </summary>
        public void OverSocket(GameObject socket) {
            if (socket == null) {
                m_playedActiveSocketSound = false;
                m_currentLockObject = null;
                return;
            }

            // Recorded even when the object has no ItemDropInteraction, so a drop can still reach
            // a Socket component on it.
            m_currentLockObject = socket;

            ItemDropInteraction dropInteraction = socket.GetComponent<ItemDropInteraction>();
            if (dropInteraction) {
                if (dropInteraction.IsCorrectItem(m_inventoryManager[m_selectedIndex])) {
                    if (!m_playedActiveSocketSound) {
                        Logging.Log("PLAYED SOUND CORRECT KEY");
                        StartCoroutine(m_itemOverSocket.React());
                        m_playedActiveSocketSound = true;
                    }
                } else {
                    if (!m_playedActiveSocketSound) {
                        Logging.Log("PLAYED SOUND INCORRECT KEY");
                        StartCoroutine(m_itemOverIncorrectSocket.React());
                        m_playedActiveSocketSound = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag. It releases the navigation lock, then either returns the icon to its slot
        /// with a sound or hands the item to the hovered object.
        /// </summary>
        public void ItemWasDropped(UITexture texture, InventoryUIInteract uiElement) {
            m_selectedUIInteraction = null;
            bool didNotSnap = true;
            m_playedActiveSocketSound = false;

            if (m_navDisposable != null) {
                m_navDisposable.Dispose();
            }

            if (m_currentLockObject == null) {
                StartCoroutine(m_itemReturnedToUI.React());
                snapToPosition(uiElement, texture);
                return;
            }

            ItemDropInteraction dropInteraction = m_currentLockObject.GetComponent<ItemDropInteraction>();
            Socket socket = m_currentLockObject.GetComponent<Socket>();
            // Because && binds tighter than ||, the Socket is tried only when there is no
            // ItemDropInteraction or its Dropped call returns false.
            if (dropInteraction && dropInteraction.Dropped(m_inventoryManager[m_selectedIndex]) || socket && socket.OnItemDrop(m_inventoryManager[m_selectedIndex])) {
                Logging.Log("DROPPED ON " + m_currentLockObject.name);
                didNotSnap = false;

                if (m_itemDroppedOnCorrectSocket != null) {
                    StartCoroutine(m_itemDroppedOnCorrectSocket.React());
                }

                // On success the panel is asked to close after 0.5 seconds and the item is
                // destroyed through the inventory manager.
                m_stateListener.RequestClose(0.5f);
                m_inventoryManager.DestroyItem(m_inventoryManager[m_selectedIndex]);
            }

            // The icon snaps back to its slot either way; only a failed drop plays the
            // returned-to-UI sound.
            snapToPosition(uiElement, texture);

            if (didNotSnap) {
                StartCoroutine(m_itemReturnedToUI.React());
            }
            m_currentLockObject = null;
        }

        public IEnumerator ItemWasSelected(UITexture uiObject, InventoryUIInteract uiElement) {
            // Only slots whose index lies within the current inventory count raise the event.
            if (uiElement.m_itemIndex < m_inventoryManager.InventoryCount) {
                if (m_itemSelected != null) {
                    m_itemSelected(m_inventoryManager[uiElement.m_itemIndex]);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Only preselects the item's index when the manager holds it; a result of -1 leaves the
        /// selection unchanged.
        /// </summary>
        public void OpenItemIfPresent(InventoryItem item) {
            int index = m_inventoryManager.ContainsItemIndex(item);
            if (index != -1) {
                m_selectedIndex = index;
            }
        }

        public void ReleaseIfHaveSelected() {
            if (m_selectedUIInteraction != null) {
                ItemWasDropped(m_selectedUIInteraction.m_texture, m_selectedUIInteraction);
            }
        }

        public void ItemPressed(UITexture uiObject, InventoryUIInteract uiElement) {
            m_selectedUIInteraction = uiElement;
            m_selectedIndex = uiElement.m_itemIndex;

            m_stateListener.CancelOperation = true;
            uiObject.autoResizeBoxCollider = false;
            // Turning auto resize off and enlarging the collider to 10000 by 10000 keeps pointer
            // events on this widget wherever the drag goes; snapToPosition turns auto resizing
            // back on.
            uiObject.GetComponent<BoxCollider>().size = new Vector3(10000f, 10000f, 0f);
            m_navDisposable = m_navManager.RequestDisable();

            if (m_inventoryManager[m_selectedIndex]) {
                StartCoroutine(m_itemTouched.React());
                Logging.Log(m_inventoryManager[m_selectedIndex].name + " PRESSED");
            }
        }

        /// <summary>
        /// Puts the icon back at its parent's origin and resizes the collider to fit the widget
        /// again.
        /// </summary>
        private void snapToPosition(InventoryUIInteract uiElement, UITexture texture) {
            texture.transform.localPosition = Vector3.zero;
            texture.autoResizeBoxCollider = true;
            texture.ResizeCollider();
        }

        /// <summary>
        /// Only one description box exists at a time: any earlier box is destroyed before a new one
        /// is placed under m_itemBoxDescRoot.
        /// </summary>
        private void CreateDescriptionBox(UITexture texture, InventoryItem p_item) {
            if (m_currentDescBox != null) {
                Destroy(m_currentDescBox.gameObject);
            }

            m_currentDescBox = Instantiate(m_descBoxPrefab) as InventoryItemDescriptionBox;
            m_currentDescBox.transform.parent = m_itemBoxDescRoot;
            m_currentDescBox.transform.localPosition = Vector3.zero;
            m_currentDescBox.transform.localScale = Vector3.one;

            // The description field is a localisation key. Literal backslash-n sequences in the
            // translation become newlines, and when the lookup returns null the raw key is shown.
            string description = EZi18n.Get(p_item.m_itemDescription);
            if (description != null) {
                description = description.Replace("\\n", "\n");
                m_currentDescBox.m_description.text = description;
            } else {
                m_currentDescBox.m_description.text = p_item.m_itemDescription;
            }
            m_currentDescBox.m_icon.mainTexture = texture.mainTexture;
        }

        /// <summary>
        /// Items flagged m_dontStoreInInventory get no slot and return null, so AddToItemSlot shows
        /// no description box for them.
        /// </summary>
        private UITexture AddItem(InventoryItem p_item) {
            if (!p_item.m_dontStoreInInventory) {
                var newInvItem = Instantiate(m_inventoryItemPrefab) as GameObject;
                var newUI = newInvItem.GetComponentInChildren<UITexture>();
                newUI.autoResizeBoxCollider = true;
                newUI.depth += 1;

                // The name carries the one-based slot number that GetSelectedItemIndex parses
                // back.
                newUI.gameObject.name = "Item" + (itemSlots.Count + 1);

                newUI.alpha = 1f;
                newUI.mainTexture = p_item.m_itemTexture;

                newInvItem.transform.parent = m_inventoryItemSpawnPoint.cachedTransform;
                newInvItem.transform.localScale = Vector3.one;
                newInvItem.transform.localPosition = Vector3.zero;
                // The new slot sits count step-heights below the spawn point. For example, with a
                // 60-unit spawn point and padding 5, the third item (count 2) lands at y = -130.
                newInvItem.transform.localPosition += new Vector3(0, -itemSlots.Count * m_currentItemDimemsions, 0);

                InventoryUIInteract uiElement = newUI.gameObject.AddComponent<InventoryUIInteract>();
                uiElement.m_invView = this;
                // The interact component and the item both record the slot's zero-based position
                // before the slot is appended.
                uiElement.m_itemIndex = itemSlots.Count;
                p_item.inventoryIndex = itemSlots.Count;

                newInvItem.GetComponentInChildren<Animation>().Play();

                itemSlots.Add(newUI);

                ResizeAndRepositionItems(false);

                uiElement.MoveToRestPosition(Vector3.zero, newUI.CalculateBounds().size, 1.5f);
                return newUI;
            }
            return null;
        }

        /// <summary>
        /// Lays slots out from the spawn point downward in list order, each one step below the
        /// previous.
        /// </summary>
        private void ResizeAndRepositionItems(bool isRemoval) {
            int index = 0;
            foreach (UITexture texture in itemSlots) {
                texture.cachedTransform.parent.localPosition = Vector3.zero;
                texture.cachedTransform.parent.localPosition += new Vector3(0, -index * m_currentItemDimemsions, 0);
                index++;
            }
        }

        private void UpdateItemDimensions() {
            m_currentItemDimemsions = m_inventoryItemSpawnPoint.CalculateBounds().size.y + m_padding;
        }

        private void SilentAddToSlot(InventoryItem item){
            // An inventory count of exactly one tells the listener the first item has arrived.
            if (m_inventoryManager.InventoryCount == 1) {
                m_stateListener.HaveFirstItem();
            }

            UpdateItemDimensions();
            AddItem(item);
        }

        /// <summary>
        /// Visible add: opens the panel, adds the slot, shows a description box for stored items,
        /// then asks the panel to close after 3 seconds.
        /// </summary>
        public void AddToItemSlot(InventoryItem item) {
            if (m_inventoryManager.InventoryCount == 1) {
                m_stateListener.HaveFirstItem();
            }

            m_stateListener.RequestOpen();
            UpdateItemDimensions();
            UITexture texture = AddItem(item);
            if (texture != null) {
                CreateDescriptionBox(texture, item);
            }
            m_stateListener.RequestClose(3f);
        }

        /// <summary>
        /// Slots from index onward get their m_itemIndex decremented before the slot at index is
        /// destroyed and the layout closes the gap. For example, removing index 1 from four slots
        /// leaves indices 0, 1 and 2.
        /// </summary>
        public void RemoveFromItemSlot(int index) {
            for (int i = index; i < itemSlots.Count; i++) {
                itemSlots[i].GetComponent<InventoryUIInteract>().m_itemIndex--;
            }

            Destroy(itemSlots[index].transform.parent.gameObject);
            itemSlots.RemoveAt(index);

            UpdateItemDimensions();
            ResizeAndRepositionItems(true);
        }
    }
}
