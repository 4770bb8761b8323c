using System;
using System.Collections;
using CrimeLab.Investigation;
using UnityEngine;
using Belviro.Core;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab.Investigation.ClueMatcher
{
    /// <summary>
    /// Controls the newly discovered animation for a clue.
    /// </summary>
    public class ClueDiscoveryClueMenu : MonoBehaviour
    {
        /// <summary>
        /// Fired when the user has arrived at the clue.
        /// </summary>
        public event Action Arrived;

        /// <summary>
        /// Fired when a clue has been captured.
        /// </summary>
        public event Action Captured;

        /// <summary>
        /// Fired when the clue has been completed.
        /// </summary>
        public event Action Completed;

        private ClueMenu m_cm = null;

        [SerializeField]
        private ClueMenu m_clueMenuPrefab;

        [SerializeField]
        private float m_arrivalDuration;

        [SerializeField]
        private float m_captureDuration;

        private TweenPosition m_tween;

        /// <summary>
        /// Sets up the Clue Menu and Clue View along with the tween for their arrival.
        /// </summary>
        public void Setup(Investigation i)
        {
            m_cm = Instantiate(m_clueMenuPrefab) as ClueMenu;
            m_cm.transform.parent = transform;
            m_cm.transform.localPosition = Vector3.zero;
            m_cm.transform.localScale = Vector3.one;

            m_cm.Setup(i);

            foreach (var slot in m_cm.Slots)
            {
                Destroy(slot.GetComponent<UIDragScrollView>());
            }

            m_tween = m_cm.gameObject.AddComponent<TweenPosition>();
            m_tween.to = m_cm.transform.localPosition;
            m_tween.from = m_cm.transform.localPosition - new Vector3 (0, 320, 0);

            m_tween.duration = m_arrivalDuration;
        }

        /// <summary>
        /// Plays the arrival tween and notifies once it has finished.
        /// </summary>
        public IEnumerator Start()
        {
            m_tween.PlayForward();

            yield return new WaitForSeconds(m_tween.duration);

            if (Arrived != null)
                Arrived();
        }

        /// <summary>
        /// Moves the clue view onto the clue menu and destroys it on arrival.
        /// </summary>
        public void Capture(ClueView cv)
        {
            cv.transform.parent = m_cm.transform;

            TweenPosition tween = cv.gameObject.AddComponent<TweenPosition>();

            tween.from = cv.transform.localPosition;
            cv.transform.position = m_cm.transform.position;
            tween.to = cv.transform.localPosition;

            tween.duration = m_captureDuration;
            tween.PlayForward();

            tween.onFinished.Add(new EventDelegate(() =>
                {
                    Destroy(cv.gameObject);

                    if (Captured != null)
                        Captured();
                }));
        }

        /// <summary>
        /// Exits the clue animation.
        /// </summary>
        public void StartExitTransition()
        {
            StartCoroutine(Exit());
        }

        private IEnumerator Exit()
        {
            m_tween.PlayReverse();

            yield return new WaitForSeconds(m_tween.duration);

            if (Completed != null)
                Completed();
        }
    }
}
