using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab
{
    /// <summary>
    /// Holds a locked or unlocked state that lock, unlock or toggle interactions change through
    /// coroutines. Each transition first plays its optional reaction to the end, then flips
    /// IsLocked, then raises Changed. A busy flag is held by a BusyPeriod for the length of a
    /// transition. Requests that arrive while a transition runs, or that ask for the current state,
    /// do nothing.
    /// </summary>
    public class Lock : MonoBehaviour
    {
        [SerializeField]
        private bool m_isLocked = true;
        public bool IsLocked
        {
            get
            {
                return m_isLocked;
            }
            private set
            {
                m_isLocked = value;
            }
        }

        /// <summary>
        /// This is only exposed for reading; nothing in this class acts on it.
        /// </summary>
        [SerializeField]
        private bool m_isAutoOpen = false;
        public bool IsAutoOpen
        {
            get
            {
                return m_isAutoOpen;
            }
        }

        /// <summary>
        /// Each interaction is optional; a null one is simply not subscribed.
        /// </summary>
        [SerializeField]
        private Interaction m_lockInteraction;
        [SerializeField]
        private Interaction m_unlockInteraction;
        // favor auto-locks for simplicity sake.  lets use toggle interaction.
        [SerializeField]
        private Interaction m_toggleInteraction;

        [SerializeField]
        private Reaction m_startToUnlockReaction;
        [SerializeField]
        private Reaction m_startToLockReaction;

        private bool m_isBusy = false;

        public event System.Action Changed;

        public void Start()
        {
            if (m_lockInteraction != null)
            {
                m_lockInteraction.Interacted += () =>
                {
                    StartCoroutine(DoLock());
                };
            }

            if (m_unlockInteraction != null)
            {
                m_unlockInteraction.Interacted += () =>
                {
                    StartCoroutine(DoUnlock());
                };
            }

            if (m_toggleInteraction != null)
            {
                m_toggleInteraction.Interacted += () =>
                {
                    // The direction is chosen from the state at the moment the interaction fires;
                    // if a transition is running, the chosen coroutine exits at once.
                    if (IsLocked)
                    {
                        StartCoroutine(DoUnlock());
                    }
                    else
                    {
                        StartCoroutine(DoLock());
                    }
                };
            }
        }

        private IEnumerator DoLock()
        {
            if (IsLocked || m_isBusy)
            {
                yield break;
            }

            using (new BusyPeriod(this))
            {
                if (m_startToLockReaction != null)
                {
                    // Stepping the reaction's enumerator by hand and yielding each Current lets
                    // its waits run inside this coroutine, so the state changes only after the
                    // whole reaction.
                    var r = m_startToLockReaction.React();
                    while (r.MoveNext())
                    {
                        yield return r.Current;
                    }
                }

                IsLocked = true;
            }

            // Changed is raised after the using block, so the busy flag is already cleared and
            // handlers may start another transition.
            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// Sets the lock's busy flag when created and clears it on Dispose, so leaving the using
        /// block, even through an exception from the reaction, frees the lock; creating one on a
        /// busy lock throws.
        /// </summary>
        private class BusyPeriod : System.IDisposable
        {
            Lock m_lock;
            public BusyPeriod(Lock l)
            {
                m_lock = l;
                if (l.m_isBusy)
                {
                    throw new System.ApplicationException("Tried to set a lock as busy when it already was busy.");
                }
                l.m_isBusy = true;
            }

            public void Dispose()
            {
                m_lock.m_isBusy = false;
            }
        }

        private IEnumerator DoUnlock()
        {
            if (!IsLocked || m_isBusy)
            {
                yield break;
            }

            using (new BusyPeriod(this))
            {
                if (m_startToUnlockReaction != null)
                {
                    var r = m_startToUnlockReaction.React();
                    while (r.MoveNext())
                    {
                        yield return r.Current;
                    }
                }

                IsLocked = false;
            }

            if (Changed != null)
            {
                Changed();
            }
        }
    }
}
