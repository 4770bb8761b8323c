/*
 * Base for components that run a coroutine (_React) when triggered and announce its start and end
 * to listeners. A reaction can fire from an Interaction, from another Reaction's start or
 * completion, or from reactions found through runtime identities. Start wires these sources to one
 * shared delegate, and OnDestroy unwires them. React raises Started, marks the reaction completed,
 * runs _React with nested coroutines flattened, then raises Completed, which lets reactions chain.
 * The completed flag is saved and restored through the capture interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belviro;
using Belviro.Core;
using Belviro.SceneCapture;
using System.Runtime.CompilerServices;

namespace CrimeLab
{
    [AddComponentMenu("_CRIMELAB/Reactions/Reaction")]
    public abstract class Reaction : MonoBehaviour, IObjectCapture
    {
        
        [SerializeField]
        Interaction m_trigger;

        /// <summary>
        /// Set by SetTrigger and by Start when an Interaction is assigned; OnDestroy unsubscribes
        /// only while it is true.
        /// </summary>
        protected bool m_hasTrigger;

        [SerializeField]
        Reaction m_triggerReaction;
        [SerializeField]
        Reaction.Moment m_triggerReactionMoment = Moment.COMPLETION;

        [SerializeField]
        List<RuntimeIDReaction> m_runtimeTriggers;

        [SerializeField]
        bool m_callReactOnNextUpdate;
        [SerializeField]
        bool m_breakOnAllReactCalls;
        [SerializeField]
        bool m_breakOnNextReactCall;        
        [SerializeField]
        bool m_reactOnce; // only react once!
        /// <summary>
        /// Set before _React runs, not after it, so with m_reactOnce a second call made during the
        /// first run also exits early.
        /// </summary>
        private bool m_completed = false;
        /// <summary>
        /// The single delegate given to every reaction trigger, kept so OnDestroy can remove that
        /// same instance.
        /// </summary>
        private Action m_startReactions;


        #region Notifications
        public enum Moment
        {
            START,
            COMPLETION,
        }

        public event Action Started;
        public event Action Completed;

        public bool isCompleted
        {
            get
            {
                return m_completed;
            }
        }
        
        public void AttachListener(Reaction.Moment when, Action action)
        {
            switch (when)
            {
                case Reaction.Moment.START: Started += action; break;
                case Reaction.Moment.COMPLETION: Completed += action; break;
            }
        }

        public void RemoveListener(Reaction.Moment when, Action action)
        {
            switch (when)
            {
                case Reaction.Moment.START: Started -= action; break;
                case Reaction.Moment.COMPLETION: Completed -= action; break;
            }
        }

        /// <summary>
        /// Skips a null reaction, so an unset m_triggerReaction or a resolved object without a
        /// Reaction attaches nothing.
        /// </summary>
        public static void AttachListener(Reaction r, Reaction.Moment when, Action action )
        {
            if (r != null)
            {
                r.AttachListener(when, action);
            }
        }
        
        #endregion
        
        protected abstract IEnumerator _React();

        /// <summary>
        /// The Interacted event is subscribed only in Start, so a trigger set here reacts to
        /// interactions only if this runs before Start.
        /// </summary>
        public void SetTrigger(Interaction trigger)
        {
            m_trigger = trigger;
            m_hasTrigger = true;
        }
        
        public void Start()
        {
			
            m_callReactOnNextUpdate = false;
			
			if (m_trigger != null)
			{
				m_hasTrigger = true;
				m_trigger.Interacted += OnInteraction;
			}
			
			// An inactive object gets no reaction-trigger listeners, though the Interaction
			// subscription above is still made.
			if (gameObject.activeInHierarchy)
			{
                m_startReactions = () => {
                    // Checked again when a trigger fires, because the object may have been
                    // deactivated since Start and StartCoroutine needs an active object.
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(React());
                    }
                    else
                    {
                        Logging.LogWarning("Reaction: Skipped since GameObject " + gameObject.name + " is not enabled");
                    }
                };
                AttachListener(m_triggerReaction, m_triggerReactionMoment, m_startReactions);
                RuntimeIDReaction.AttachListeners(m_runtimeTriggers, m_startReactions);
			}
			else
			{
                Logging.LogWarning("Reaction: Skipped since GameObject " + name + " is not enabled");
			}
        }
        
        private void OnDestroy()
        {
            if (m_trigger != null && m_hasTrigger)
            {
                m_trigger.Interacted -= OnInteraction;
                m_hasTrigger = false;
            }
            if (m_triggerReaction != null)
            {
                m_triggerReaction.RemoveListener(m_triggerReactionMoment, m_startReactions);
            }
            // Runtime triggers that have not resolved are skipped, as are resolved objects that
            // carry no Reaction.
            foreach (var trigger in m_runtimeTriggers)
            {
                Reaction reaction = trigger.m_reaction.IsResolved ? trigger.m_reaction.CurrentClaimant.GetComponent<Reaction>() : null;
                if (reaction != null)
                {
                    reaction.RemoveListener(trigger.m_moment, m_startReactions);
                }
            }
        }
        
		protected virtual void OnInteraction()
		{
			if (this.gameObject.activeInHierarchy)
				StartCoroutine(React());
		}

		public IEnumerator React()
		{
			// With m_reactOnce, a completed reaction returns at once without raising Started or
			// Completed.
			if (m_reactOnce && m_completed) yield break;

            DebugBreak();
			
			if (Started != null) Started();
			m_completed = true;
			
			foreach (var r in RecursiveExecutor(_React()))
			{
				yield return r;
			}
			
			if (Completed != null) Completed();
		}

        #region for running coroutines within coroutines and allowing for return
        /// <summary>
        /// Depth first: each IEnumerator a routine yields is run to its end in place before the
        /// outer routine continues, and values that aren't IEnumerators (null, yield instructions)
        /// pass straight through. If _React yields A() and A yields null twice, Unity sees null,
        /// null, then _React's next item.
        /// </summary>
        public static IEnumerable RecursiveExecutor(IEnumerator routine)
        {
            using (routine as IDisposable)
            {
                while (routine.MoveNext())
                {
                    IEnumerator subRoutine = routine.Current as IEnumerator;
                    if (subRoutine != null)
                    {
                        foreach (var i in RecursiveExecutor(subRoutine))
                        {
                            yield return i;
                        }
                    }
                    else
                    {
                        yield return routine.Current;
                    }
                }
            }
        }
        #endregion

        private void DebugBreak()
        {
        }

        /// <summary>
        /// The returned 0 is the capture version that OnCaptureLoad asserts.
        /// </summary>
        public virtual int OnCaptureSave(CaptureWriter writer)
        {
            writer.SaveNative("complete", m_completed);
            return 0;
        }

        public virtual void OnCaptureLoad(CaptureReader reader, int version)
        {
            ASSERT.True(version == 0, "Reaction.Load : Version mismatch!");
            m_completed = reader.LoadNative<bool>("complete");
        }

    }


    #region RuntimeID interface
    [System.Serializable]
    public class RuntimeIDReaction
    {
        public RuntimeIdentity m_reaction;
        public Reaction.Moment m_moment = Reaction.Moment.COMPLETION;

        public static void AttachListeners(IEnumerable<RuntimeIDReaction> list, Action action)
        {
            foreach (var obj in list)
            {
                var trigger = obj;
                // The listener attaches only when the identity resolves, which may happen after
                // this method returns, and each lambda uses its own trigger's moment.
                trigger.m_reaction.WhenResolved( (GameObject go) => {
                    Reaction.AttachListener( go.GetComponent<Reaction>(), trigger.m_moment, action );
                });
            }
        }
    }
    #endregion
}
