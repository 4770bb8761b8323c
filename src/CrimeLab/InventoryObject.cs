/*
 * Turns a scene object into a pickup. When its pickup Interaction fires, it waits
 * m_timeBeforePickup seconds, then adds either the m_items list or the single m_item to the global
 * inventory manager. On success it plays an optional reaction and hides the picked-up scene
 * objects. The picked-up flag passes through the scene capture interface, so loading a state saved
 * after pickup hides those objects again, and every pickup attempt ends with a scene save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab {
    public class InventoryObject : MonoBehaviour, IObjectCapture {
        [SerializeField]
        private bool m_debugAutoAdd;

        [SerializeField]
        private bool m_destroyOnPickup;
        public InventoryItem m_item;
        [SerializeField]
        private List<InventoryItem> m_items;
        public Interaction m_pickupInteraction;
        public Reaction m_pickedUpReaction;

        [SerializeField]
        private GameObject m_objectToPickup;

        [SerializeField]
        private GameObject[] m_objectsToPickup;
        [SerializeField]
        private GameObject m_inventoryModelRef;

        [SerializeField]
        private float m_timeBeforePickup = 1.0f;
        private bool m_pickedUp;

        /// <summary>
        /// Returns the single object if it is set, otherwise the first array entry.
        /// </summary>
        public GameObject ObjectToPickup {
            get {
                return m_objectToPickup ?? m_objectsToPickup[0];
            }
        }

        // Use this for initialization
        void Start() {
            m_pickupInteraction.Interacted += PickUpObject;
            // With m_debugAutoAdd set, each scene load triggers a pickup without any interaction.
            SceneCapture.SceneLoaded += delegate()
            {
                if (m_debugAutoAdd) {
                    PickUpObject();
                }
            };
        }

        void OnDestroy() {
            m_pickupInteraction.Interacted -= PickUpObject;
        }

        private void PickedUp() {
            if (m_pickedUpReaction != null) {
                Logging.Log("PICKED UP REACTION");
                StartCoroutine(m_pickedUpReaction.React());
            }

            UpdateObjectStates();
        }

        /// <summary>
        /// Marks the object as picked up, deactivates every listed scene object and the single
        /// object, and drops the single reference.
        /// </summary>
        private void UpdateObjectStates() {
            m_pickedUp = true;
            if (m_destroyOnPickup) {
                if (m_objectsToPickup != null) {
                    foreach (GameObject obj in m_objectsToPickup) {
                        obj.SetActive(false);
                    }
                }

                if (m_objectToPickup) {
                    m_objectToPickup.SetActive(false);
                    m_objectToPickup = null;
                }
            } else {
                if (m_objectsToPickup != null) {
                    foreach (GameObject obj in m_objectsToPickup) {
                        obj.SetActive(false);
                    }
                }

                if (m_objectToPickup) {
                    m_objectToPickup.SetActive(false);
                    m_objectToPickup = null;
                }
            }
        }

        private IEnumerator PickUp() {
            // wait for secs before picking up
            yield return new WaitForSeconds(m_timeBeforePickup);

            // A non-empty list takes precedence over m_item. Telemetry for list items is logged
            // before the add whether or not it succeeds, while the single item is logged only
            // after a successful add.
            if (m_items.Count > 0) {
                foreach (InventoryItem item in m_items) {
                    InventoryItemTelemetry.LogItemPickedUp(item);
                }

                if (GameSpecificGlobals.GameGlobals.m_inventoryManager.AddMultiple(m_items)) {
                    PickedUp();
                }
            } else {
                if (GameSpecificGlobals.GameGlobals.m_inventoryManager.AddFromScene(m_item)) {
                    InventoryItemTelemetry.LogItemPickedUp(m_item);
                    PickedUp();
                }
            }
            // The scene is saved one frame later even when the add failed.
            yield return null;
            SceneCapture.SaveScene();
        }

        private void PickUpObject() {
            // A pickup with neither a single item nor a list throws ApplicationException naming
            // this GameObject.
            if (m_item == null && m_items.Count == 0) {
                throw new ApplicationException(string.Format("Missing ItemData on {0} Inventory Object", gameObject.name));
            }
            StartCoroutine(PickUp());
        }

        /// <summary>
        /// Stores only the picked-up flag; the returned 0 is the only version OnCaptureLoad
        /// accepts.
        /// </summary>
        public int OnCaptureSave(CaptureWriter saver) {
            saver.SaveNative<bool>("AlreadyPickedUp", m_pickedUp);
            return 0;
        }

        public void OnCaptureLoad(CaptureReader loader, int version) {
            // Any other version throws.
            if (version != 0) {
                throw new ApplicationException("arghh");
            }

            bool alreadyPickedUp = loader.LoadNative<bool>("AlreadyPickedUp");

            // Restoring only hides the objects; no item is added and no reaction plays, and a
            // saved false leaves the scene unchanged.
            if (alreadyPickedUp)
            {
                UpdateObjectStates();
            }
        }
    }
}
