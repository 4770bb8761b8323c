using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belviro;

namespace CrimeLab.Investigation.ClueMatcher 
{
    /// <summary>
    /// A simple 'toast' displaying information about something that was happened
    /// in the game  completely outside the player's control  (i.e. receiving a clue or
    /// raising a question). No user interface, no allowing dragging.
    /// </summary>
    public class GeneralToast : MonoBehaviour 
    {
        public event System.Action ArrivalCompleted;
        public event System.Action ExitStarted;
        public event System.Action ExitCompleted;
        public event System.Action Completed;

        public UILabel HeadingLabel { get { return m_headingLabel; } }
        public UILabel BodyLabel { get { return m_bodyLabel; } }
        public UIWidget IconContainer { get { return m_iconContainer; } }

        [SerializeField]
        private UILabel m_headingLabel;
        [SerializeField]
        private UILabel m_bodyLabel;
        [SerializeField]
        private AnimationClip m_exitAnim;
        [SerializeField]
        private UIWidget m_iconContainer;

        public IEnumerator Start()
        {
            //Wait until the arrival animation has finished before reporting the arrival
            while (animation.isPlaying)
            {
                yield return null;
            }

            if (ArrivalCompleted != null)
            {
                ArrivalCompleted();
            }
        }

        public void StartExitTransition()
        {
            //call this to get the exit animation to play
            StartCoroutine(ExitFlow());
        }

        private IEnumerator ExitFlow()
        {
            if (ExitStarted != null)
            {
                ExitStarted();
            }
            
            animation.Play(m_exitAnim.name);
            while (animation.isPlaying)
            {
                yield return null;
            }

            if (ExitCompleted != null)
            {
                ExitCompleted();
            }
        }

        public void MarkCompleted()
        {
            if (Completed != null)
            {
                Completed();
            }
        }
    }
}
