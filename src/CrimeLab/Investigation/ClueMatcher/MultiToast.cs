using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CrimeLab.Investigation.Events;
using Belviro;
using Belviro.Core;

namespace CrimeLab.Investigation.ClueMatcher
{
    /// <summary>
    /// A toast that displays clues newly received, or questions newly raised, on change of investigation
    /// selection. Animated, and self-destructing.
    /// </summary>
    public class MultiToast : MonoBehaviour
    {
        public event Action ClueMatcherRequested;

        public bool CanDismiss = true;
        public Question QuestionForClueMatcher { get; private set; }

        /// <summary>
        /// Takes a queue (enumerable) of clues and questions, and the current investigation window,
        /// and produces a row. 
        /// </summary>
        public void Setup(IEnumerable<ClueDiscoveryToastListener.QueuedEntity> q, Investigation i)
        {
            AddIcons(q, i);
            SetupClueMatcherButton();
            SetupTitle();
            SetupSelfDestruct();
            PostSetupResize();
            // The queue is enumerated a second time here, so it must yield the same items in the
            // same order as it did for AddIcons.
            QuestionForClueMatcher = SelectClueMatcherQuestion(q);
            StartAnim();
        }

        private void AddIcons(IEnumerable<ClueDiscoveryToastListener.QueuedEntity> q, Investigation i)
        {
            foreach (var item in q)
            {
                var widget = MakeWidget(item, i);
                var transform = widget.GetComponent<Transform>();
                // Reparenting keeps the world position and scale, so both are reset to sit in the
                // grid's local space.
                transform.parent = m_grid.transform;
                transform.localPosition = Vector3.zero;
                transform.localScale = Vector3.one;
                ++m_count;
            }
        }

        /// <summary>
        /// Given a QueuedEntity (which is either a clue or a question),
        /// we either create a clue widget, or a question widget,
        /// and the question/clue will be marked as discovered/raised when
        /// the instance of the widget is destroyed
        /// </summary>
        private UIWidget MakeWidget(ClueDiscoveryToastListener.QueuedEntity e, Investigation i)
        {
            UIWidget instance = null;

            // An entity without a clue must carry a question, or the question branch fails.
            if (e.m_clue != null)
            {
                ClueView clueInstance = Instantiate(m_clueViewPrefab) as ClueView;
                clueInstance.Setup(e.m_clue, i);

                Clue clue = e.m_clue;
                clue.MarkDiscovered();

                instance = clueInstance.GetComponent<UIWidget>();
                // The clue is marked discovered at once, but the notification is completed only
                // when its widget is destroyed along with the toast.
                ComponentEvents.Get(instance.gameObject).Destroyed += () => clue.MarkDiscoveryNotificationCompleted();
            }
            else
            {
                instance = Instantiate(m_questionPrefab) as UIWidget;
                Question question = e.m_question;
                question.MarkRaised();

                ComponentEvents.Get(instance.gameObject).Destroyed += () => question.MarkRaiseNotificationCompleted();
            }

            return instance;
        }

        //Shifts the grid back by half its length (less half a cell), so that the row of
        //icons is centred on the toast
        private void PostSetupResize()
        {
            float stride = m_grid.cellWidth;
            // Needs m_count from AddIcons, so this runs after it. Example: cellWidth 100 and 3
            // icons gives 300, half 150, less 50, so the grid moves left by 100. With 0 icons it
            // moves right by half a cell.
            float fullLength_ = stride * m_count;
            float halfLength_ = fullLength_ / 2;
            halfLength_ -= stride / 2;
            m_grid.transform.localPosition -= new Vector3(halfLength_, 0, 0);
        }

        [SerializeField]
        private UIWidget m_content;
        [SerializeField]
        private UIGrid m_grid;
        [SerializeField]
        private ClueView m_clueViewPrefab;
        [SerializeField]
        private UIWidget m_questionPrefab;
        [SerializeField]
        private Collider m_background;

        private void SetupClueMatcherButton()
        {
            //set up delegate to open clue matcher
            var listener = UIEventListener.Get(m_background.gameObject);
            listener.onClick += a =>
            {
                // Set even while fading out. The destruct coroutine reads this after the end of
                // the frame and destroys the toast at once instead of fading.
                m_clueMatcherRequestedLastFrame = true;

                if (!m_isFadingOut && ClueMatcherRequested != null)
                {
                    ClueMatcherRequested();
                }
            };
        }

        [SerializeField]
        private UILabel m_title;

        private void SetupTitle()
        {
            // A count of zero still gets the singular heading.
            bool plural = m_count > 1;

            var localiser = Belviro.Localisation.NGUILocaliser.Get(m_title);
            var key =
                plural ?
                "FrontEnd_MultiToast_Heading_Plural" :
                "FrontEnd_MultiToast_Heading_Single";

            localiser.SetNamedTextKey(key);
        }

        [SerializeField]
        private AnimationClip m_fadeOut;

        private float m_currentAnimTime;

        private int m_count;
        private bool m_isFadingOut;
        private bool m_clueMatcherRequestedLastFrame;

        private void OnEnable()
        {
            if(m_isFadingOut && animation != null)
            {
                Debug.Log("Re-starting anim at time " + m_currentAnimTime);

                //Restart the fading out process, because the coroutine
                //is lost when the object is disabled
                StartCoroutine(DestructAfterFadeAnimation(m_currentAnimTime));
            }
        }

        //Wait until the end of the frame so that clue/question responses have a chance to fire
        private IEnumerator DestructAfterFadeAnimation(float startingAnimTime)
        {
            yield return new WaitForEndOfFrame();

            var anim = animation;

            // Checked only after the end-of-frame wait, so a click in the same frame as a dismiss
            // still skips the fade.
            if(m_clueMatcherRequestedLastFrame || anim == null || m_fadeOut == null)
            {
                Destroy(gameObject);
                yield break;
            }

            m_isFadingOut = true;

            var fadeOut = anim[m_fadeOut.name];
            // Resumes from the stored time when re-enabled. Sample applies that pose before Play,
            // so the fade does not restart from full opacity.
            fadeOut.normalizedTime = startingAnimTime;
            anim.Sample();

            anim.Play(m_fadeOut.name);

            //explicit while loop because when i tried anim.playQueued, the next anim (self destruct) 
            //was not queued for some reason
            while (anim.isPlaying)
            {
                //remember the time for the case that this gets disabled
                m_currentAnimTime = fadeOut.normalizedTime;
                yield return null;
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Subscribes to the dismiss command so that the toast fades out and destroys itself
        /// whenever the toasts are dismissed
        /// </summary>
        private void SetupSelfDestruct()
        {
            var dismissSubscription = new Action(() =>
            {
                // Skip if a fade is already running, so a second coroutine never starts. An
                // inactive object cannot start coroutines; OnEnable resumes any fade that was
                // already under way.
                if (m_isFadingOut ||
                    !gameObject.activeInHierarchy ||
                    !CanDismiss)
                {
                    return;
                }

                StartCoroutine(DestructAfterFadeAnimation(0));
            });

            var destructor = ComponentEvents.Get(gameObject);
            DismissToastsAndMonologues.Dismiss += dismissSubscription;

            //unsubscribe from the static event once this object is destroyed
            destructor.Destroyed += () => DismissToastsAndMonologues.Dismiss -= dismissSubscription;
        }

        //Look for the question the clue matcher will open
        private static Question SelectClueMatcherQuestion(IEnumerable<ClueDiscoveryToastListener.QueuedEntity> queue)
        {
            // The first question in queue order, or null when the queue holds only clues.
            return queue.Where(x => x.m_question != null).Select(x => x.m_question).FirstOrDefault();
        }

        private void StartAnim()
        {
            animation.Play();
        }
    }
}
