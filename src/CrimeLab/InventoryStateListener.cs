/*
 * Slides the inventory panel in and out by playing its slide animation and the peek button's
 * animation forward or in reverse. The peek button toggles between showing and hiding, and any
 * navigation transition hides the panel. RequestOpen and RequestClose fire reactions around these.
 * m_inventoryInView guards both directions so repeated calls do nothing, and DontClose blocks
 * every hide. Opened fires after each real show, carrying the global inventory manager.
 */
using UnityEngine;
using System.Collections;
using System;

namespace CrimeLab {
    public class InventoryStateListener : MonoBehaviour {
        [SerializeField]
        private Reaction m_inventoryCreated;
        [SerializeField]
        private Reaction m_inventoryDestroyed;

        [SerializeField]
        private UIButton m_inventoryPeekButton;

        private bool m_peekButtonPressed;

        [SerializeField]
        private Animation m_inventorySlideAnimation;

        private bool m_inventoryInView;
        private NavigationManager m_navigationManager;
        private InventoryItemView m_inventoryView;
        /// <summary>
        /// Set on the first show and never cleared, so OnDisable only hides a panel that was opened
        /// at least once.
        /// </summary>
        private bool m_wasOpened;

        public bool CancelOperation { get; set; }
        public bool DontClose { get; set; }
        public event Action<InventoryManager> Opened;

        void Start() {
            m_navigationManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
            m_inventoryView = GameSpecificGlobals.GameGlobals.m_inventoryManager.View;

            // Any navigation transition closes the panel, whatever its arguments.
            m_navigationManager.OnTransition += (arg1, arg2) =>
            {
                HideInventory();
            };

            m_inventoryPeekButton.onClick.Add(new EventDelegate(() =>
            {
                m_peekButtonPressed = !m_peekButtonPressed;
                if (m_inventoryInView) {
                    HideInventory();
                } else {
                    ShowInventory();
                }
            }));
        }

        public void HaveFirstItem() {
            m_inventoryPeekButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The destroyed reaction fires at once, while the hide waits the given number of seconds.
        /// </summary>
        public void RequestClose(float time) {
            ReactionDriver.Fire(m_inventoryDestroyed, this);
            StartCoroutine(CallAfter(time, HideInventory));
        }

        public void RequestOpen() {
            if (m_inventoryCreated != null) {
                ReactionDriver.Fire(m_inventoryCreated, this);
            }
            ShowInventory();
        }

        private IEnumerator CallAfter(float seconds, Action method) {
            yield return new WaitForSeconds(seconds);
            method();
            yield return null;
        }

        public void ShowInventory() {
            if (!m_inventoryInView) {
                m_wasOpened = true;
                Animation peekAnimator = m_inventoryPeekButton.GetComponent<Animation>();
                m_inventoryInView = true;
                // Resetting each state to time 0 at speed 1 plays every clip forward from its
                // start.
                foreach (AnimationState state in m_inventorySlideAnimation) {
                    state.speed = 1;
                    state.time = 0;
                }

                foreach (AnimationState state in peekAnimator) {
                    state.speed = 1;
                    state.time = 0;
                }
                peekAnimator.Play();
                m_inventorySlideAnimation.Play();

                if (Opened != null) {
                    Opened(GameSpecificGlobals.GameGlobals.m_inventoryManager);
                }
            }
        }

        public void HideInventory() {
            if (m_inventoryInView && !DontClose) {
                Animation peekAnimator = m_inventoryPeekButton.GetComponent<Animation>();
                m_inventoryInView = false;
                // Speed -1 starting from the clip's end plays it backwards, so the hide mirrors
                // the show.
                foreach (AnimationState state in m_inventorySlideAnimation) {
                    state.speed = -1;
                    state.time = state.length;
                }

                foreach (AnimationState state in peekAnimator) {
                    state.speed = -1;
                    state.time = state.length;
                }

                peekAnimator.Play();
                m_inventorySlideAnimation.Play();
            }
        }

        void OnDisable() {
            if (!DontClose && m_wasOpened) {
                // Forcing the in-view flag makes HideInventory run its reverse animation even if
                // the panel was already marked hidden.
                m_inventoryInView = true;
                HideInventory();
            }

            // Unity's object bool check skips a missing or destroyed view.
            if (m_inventoryView) {
                m_inventoryView.ReleaseIfHaveSelected();
            }
        }
    }
}
