using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
    public class LabChatExchangeView : MonoBehaviour
    {
        #region Fields

        // All avaliable prefabs
        [SerializeField] LabChatMessageView[] m_MessageViewPrefabs;
        [SerializeField] UIPanel          m_clipPanel;
        [SerializeField] public UIGrid               m_ScrollGrid;
        [SerializeField] public AnimationCurve       m_ScrollScale;
        [SerializeField] public string               m_AnsweringNamedText = string.Empty;
        [SerializeField] public string               m_DialingNamedText = string.Empty;
        [SerializeField] public float                m_DialingDelay = 2.0f;
        [SerializeField] public LabChatButton        m_PickupButton;
        [SerializeField] public LabChatButton        m_DialingSpinner;
        [SerializeField] public LabChatButton        m_AdvanceButton;
        [SerializeField] public LabChatButton        m_HangupButton;
        [SerializeField] public Reaction    m_openReaction;
        [SerializeField] public Reaction    m_closeReaction;

        [NonSerialized] bool m_DebugSkip = false;

        LabChatMessageView m_previousView;

        #endregion Fields

        #region Methods

        public void Initialise(GameObject anchorPoint)
        {
            m_ScrollGrid.cellHeight                      = m_clipPanel.height;
            m_ScrollGrid.transform.localPosition         = new Vector3(0, -m_clipPanel.height, 0);
            transform.parent        = anchorPoint.transform;
            transform.localPosition = Vector3.zero;
            transform.localScale    = Vector3.one;
        }

        #region Executor

        public IEnumerable Execute(LabChatExchange exchange)
        {
            // Opening tween.
            StartCoroutine(m_openReaction.React());

            // When we are already transitioned we don't need to intro.
            if(exchange.Direction != LabChatCallDirection.AlreadyInProgress)
            {
                yield return Skippable(RunCallerIDFlow(exchange));
            }

            // Always start on an advance button.
            yield return Skippable(m_AdvanceButton.Show());

            // Banter.
            for(int i = 0, j = 1; j < exchange.Messages.Length; ++i, ++j)
            {
                // show message, wait for button press.
                yield return Skippable(Add(exchange.Messages[i], true));
                yield return Skippable(m_AdvanceButton.AwaitClick(false));
            }

            // Allow message to be hung up on or not
            // e.g. auto end messages
            if(exchange.DontHangup)
            {
                // Last message
                yield return Skippable(Add(exchange.Messages.Last(), true));
                yield return Skippable(m_AdvanceButton.AwaitClick(false));
            }
            else
            {
                // Last message.
                yield return Skippable(m_AdvanceButton.Hide());
                yield return Skippable(Add(exchange.Messages.Last(), true));
                yield return Skippable(m_HangupButton.Show());
                yield return Skippable(m_HangupButton.AwaitClick(true));
            }


            // close the chat.
            if(m_previousView != null)
            {
                yield return FadeAlpha(m_previousView, 0.0f);
            }

            // close tween
            yield return Skippable(m_closeReaction.React());
        }

        /// <summary>
        /// Runs the caller ID sequence for the current call.
        /// </summary>
        IEnumerator RunCallerIDFlow(LabChatExchange exchange)
        {
            // Standard caller ID stuff, default to keypad.
            var message = new LabChatMessage()
            {
                Participant = exchange.CallerID,
            };

            var button           = m_DialingSpinner;
            IEnumerator modal_sequence = null;
            ASSERT.NotNull(message.Participant);

            // depending upon the direction, our caller id will take a slighlty
            // different flow.
            switch(exchange.Direction)
            {
                // Outbound
                case LabChatCallDirection.Dialing:
                    message.LocalisationName = m_DialingNamedText;
                    modal_sequence = TimeoutReaction.Wait(m_DialingDelay);
                    break;
                // Inbound
                default:
                    message.LocalisationName = m_AnsweringNamedText;
                    modal_sequence = m_PickupButton.AwaitClick(false);
                    button = m_PickupButton;
                    break;
            }

            yield return Add(message, false);
            yield return button.Show();
            yield return modal_sequence;
            yield return button.Hide();
        }

        /// <summary>
        /// Adds a new message to the grid.
        /// </summary>
        /// <param name="smooth">Allows a non smooth instant continuation</param>
        IEnumerator Add(LabChatMessage message, bool smooth)
        {
            // Fade last.
            if(m_previousView != null)
            {
                StartCoroutine(FadeAlpha(m_previousView, 0.0f));
            }

            // Get the anticipated prefab, instantiate, and tween into the clip.
            var prefab = this.GetParticipantView(message.Participant);
            var view   = Instantiate(prefab) as LabChatMessageView;
            m_previousView = view;

            view.transform.parent     = m_ScrollGrid.transform;
            view.transform.localScale = Vector3.one;
            view.Initialise(message);
            m_ScrollGrid.Reposition();

            if(message.EventRID)
            {
                AsyncReaction.Run(message.EventRID.CurrentClaimant.GetComponent<Reaction>());
            }

            // Play any custom appear reactions
            StartCoroutine(view.AppearReaction.React());

            // Fade in last.
            return FadeAlpha(view, 1.0f);
        }

        /// <summary>
        /// That better be a UIWidget you tryin to fade Son.
        /// </summary>
        /// <param name="value">Target alpha</param>
        IEnumerator FadeAlpha(LabChatMessageView target, float value)
        {
            var current = target.GetComponent<UIWidget>();
            float start = current.alpha;
            foreach(float t in m_ScrollScale.Evaluate())
            {
                current.alpha = Mathf.Lerp(start, value, t);
                yield return null;
            }
        }

        IEnumerator ScrollToView(Transform transform, AnimationCurve curve, bool smooth)
        {
            var start_position = transform.localPosition;
            var offset = new Vector3(0, m_clipPanel.height, 0);
            if(smooth)
            {
                foreach(float t in curve.Evaluate())
                {
                    transform.localPosition = Vector3.Lerp(start_position, start_position + offset, t);
                    yield return null;
                }
            }

            // Insta move should there be a bool present for it.
            transform.localPosition = start_position + offset;
        }

        /// <summary>
        /// Exposes a recursive continuation method, which can break out of the chain
        /// whenever the skip bool is present.
        /// </summary>
        public IEnumerator Skippable(IEnumerator routine)
        {
            foreach(var i in Reaction.RecursiveExecutor(routine))
            {
                if(m_DebugSkip)
                {
                    break;
                }
                else
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Gets prefab of the correct type.
        /// </summary>
        LabChatMessageView GetParticipantView(CrimeLab.Dialog.Participant party)
        {
            return m_MessageViewPrefabs.First(i => i.Partipant == party);
        }

        #endregion Executor

        #region Debug

        public void DebugSkipperCallback()
        {
            this.m_DebugSkip = true;
        }

        #endregion Debug

        #endregion Methods
    }
}
