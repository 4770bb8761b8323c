using System;
using UnityEngine;
using CrimeLab.Investigation.Events;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;

namespace CrimeLab.Investigation.ClueMatcher
{
    /// <summary>
    /// This class isn't entirely self-explanatory. It takes a question (Question object) and instantiates a clue slot
    /// prefab and a close button prefab, and moves them to the right locations, so that the player can interact with
    /// the object (by dragging, or dropping another clue view into the slot, or using it to unanswer a question).
    /// 
    /// Note that this class is per question slot, of which there is one per question
    /// </summary>
    public class QuestionClueSlot : MonoBehaviour
    {
        public ClueSlot ClueSlot { get { return m_slot; } }

        [SerializeField]
        private Reaction m_clueDraggedOver;

        [SerializeField]
        private ClueSlot m_slotPrefab;
        private ClueSlot m_slot; //the actual instance of the prefab

        [SerializeField]
        private Transform m_clueSlotLocator;

        [SerializeField]
        private UILabel m_label;
        [SerializeField]
        private UISprite m_arrow;

        [SerializeField]
        private UISprite m_hoveredSlotHighlight;

        [SerializeField]
        private ClueSlotCloseButton m_closeButtonPrefab;
        private ClueSlotCloseButton m_closeButton; //the actual instance of the prefab

        [SerializeField]
        private string m_dropClueHereKey;

        /// <summary>
        /// Sets up the clue slot and close button instantiations, adds a bunch of delegates to control
        /// animation, sounds, and event handling etc
        /// </summary>
        public void Setup(Question q)
        {
            m_slot = Instantiate(m_slotPrefab) as ClueSlot;
            m_slot.transform.parent = m_clueSlotLocator.transform;
            m_slot.transform.localPosition = Vector3.zero;
            m_slot.transform.localScale = Vector3.one;

            m_closeButton = Instantiate(m_closeButtonPrefab) as ClueSlotCloseButton;
            m_closeButton.transform.parent = m_slot.CloseButtonLocator.transform;
            m_closeButton.transform.localPosition = Vector3.zero;
            m_closeButton.transform.localScale = Vector3.one;

            m_closeButton.Setup(m_slot, q);

            Action pulseSlot = null;
            Action stopPulseSlot = null;
            pulseSlot = () =>
            {
                var closeButtonCollider = m_slot.CloseButtonLocator.GetComponentInChildren<Collider>();

                if (closeButtonCollider != null)
                {
                    closeButtonCollider.enabled = false;
                }

                if (m_slot.Clue != null && m_slot.Clue.IsRelevant)
                {
                    m_slot.ClueView.PulseAnim(true);
                }

                m_slot.PulseAnim(true);
            };

            stopPulseSlot = () =>
            {
                var closeButtonCollider = m_slot.CloseButtonLocator.GetComponentInChildren<Collider>();

                if (closeButtonCollider != null)
                {
                    closeButtonCollider.enabled = true;
                }


                if (m_slot.Clue != null && m_slot.Clue.IsRelevant)
                {
                    m_slot.ClueView.PulseAnim(false);
                }

                m_slot.PulseAnim(false);
            };

            ClueView.DraggingCloneView += pulseSlot;
            ClueView.ReleasedCloneView += stopPulseSlot;

            //there's a reference to this in a static class, so need to know when to remove them!
            var destructorDelegate = ComponentEvents.Get(gameObject);
            destructorDelegate.Destroyed += () =>
            {
                ClueView.DraggingCloneView -= pulseSlot;
                ClueView.ReleasedCloneView -= stopPulseSlot;
            };

            m_slot.ClueDragEntered += (Clue c) =>
            {
                if (!q.IsAnswered)
                {
                    ReactionDriver.Fire(m_clueDraggedOver, this);
                    m_hoveredSlotHighlight.gameObject.SetActive(true);
                }
            };

            m_slot.ClueDragExited += (Clue a) =>
            {
                if (!q.IsAnswered)
                {
                    m_hoveredSlotHighlight.gameObject.SetActive(false);
                }
            };

            m_slot.ClueViewingChanged += () =>
            {
                var clueView = m_slot.ClueView;

                //Do stuff dependent on whether the clue slot has a clue in it or not
                string key = clueView != null ? clueView.Clue.SummaryKey : m_dropClueHereKey;
                m_label.GetComponent<NGUILocaliser>().SetNamedTextKey(key);
                m_arrow.enabled = clueView == null;

                if (clueView != null)
                {
                    clueView.GoGreenWhenIrrelevant = false;
                }
            };
        }

        public IDisposable DisableCloseButton()
        {
            return SharedDisableRequest.Get(m_closeButton.gameObject).Disable(this);
        }
    }
}
