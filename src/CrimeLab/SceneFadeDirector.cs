/*
 * Reference-counts scene fade requests. The first active request runs the activation reaction, and
 * the count's return to zero runs the deactivation reaction. Each request is an iterator used as a
 * disposable token. MoveNext applies the count change, and disposing it runs the finally block
 * that reverses the change.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belviro.Core;

namespace CrimeLab
{
    public class SceneFadeDirector : PostProcessDirector
    {
        [SerializeField]
        PostProcessPresetReaction m_ActivationReaction;

        [SerializeField]
        PostProcessPresetReaction m_DeactivationReaction;

        /// <summary>
        /// Can go below zero through RequestOpposite.
        /// </summary>
        [System.NonSerialized]
        int m_activeFades = 0;

        /// <summary>
        /// Returns null if no active director exists. Otherwise it returns a token whose Dispose
        /// ends the request.
        /// </summary>
        public static IDisposable Request()
        {
            SceneFadeDirector director = FindObjectOfType<SceneFadeDirector>();

            if (director != null && director.gameObject.activeInHierarchy)
            {
                var token = director.RequestInternal(1);
                // Destroying the director disposes the token. A second Dispose on a finished
                // iterator does nothing, so the count is reversed only once.
                ComponentEvents.Get(director.gameObject).Destroyed += () => { if (token != null) { token.Dispose(); } };
                // Runs up to the yield, which increments the count.
                token.MoveNext();

                return token;
            }

            return null;
        }

        /// <summary>
        /// Counts −1: from 1 it drops to 0 and triggers deactivation, and its disposal restores 1
        /// and reactivates.
        /// </summary>
        public static IDisposable RequestOpposite()
        {
            SceneFadeDirector director = FindObjectOfType<SceneFadeDirector>();

            if (director != null && director.gameObject.activeInHierarchy)
            {
                var token = director.RequestInternal(-1);
                ComponentEvents.Get(director.gameObject).Destroyed += () => { if (token != null) { token.Dispose(); } };
                token.MoveNext();

                return token;
            }

            return null;
        }

        IEnumerator<object> RequestInternal(int direction)
        {
            AlterCount(direction);

            // Dispose on the suspended iterator runs this finally block, which undoes the change.
            try
            {
                yield return null;
            }
            finally
            {
                AlterCount(-direction);
            }
        }

        void AlterCount(int direction)
        {
            bool any = m_activeFades > 0;
            // Any direction becomes −1 or +1, so each request moves the count by exactly one.
            direction = direction <= 0 ? -1 : 1;
            m_activeFades += direction;
            bool now = m_activeFades > 0;

            // The count still changes while inactive, but no reaction starts.
            if (!gameObject || !gameObject.activeInHierarchy) { return;  }

            // Only changes between zero and positive start a reaction. Going from 0 to −1 starts
            // nothing.
            if (now && !any)
            {
                StartCoroutine(m_ActivationReaction.React());
            }

            if (any && !now)
            {
                StartCoroutine(m_DeactivationReaction.React());
            }
        }

        public override void OnProcess(PostProcessManager manager)
        {
        }
    }
}
