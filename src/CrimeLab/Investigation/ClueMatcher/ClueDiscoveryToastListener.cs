/*
 * Queues clues and questions raised by the scene's Investigation and shows them together as one
 * MultiToast under the spawn point. A coroutine handles one toast at a time. It waits until the
 * spawn point is active, passes the queue to a new toast and then clears it. It then waits for
 * that toast to be destroyed and runs again if entries arrived in the meantime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belviro.Core;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueDiscoveryToastListener : MonoBehaviour 
	{
		public delegate void Notify ();
		public static event Action QueueEmptied;
		public static event Notify ToastRequested;

		public delegate void RequestProcessObject<T>(T c);
		
		public struct QueuedEntity
		{
			public Question m_question;
			public Clue m_clue;
		}

		private Queue<QueuedEntity> m_queue = new Queue<QueuedEntity> ();

		public event Action ClueMatcherRequested;

        [field:SerializeField]
        public event Action QuestionToastRemoved;

		public event Action<MultiToast> MultiToastCreated;

		[SerializeField]
		private Reaction m_clueMatcherOpenRequestedReaction;
		
		[SerializeField]
		private Transform m_spawnPoint;
		
		[SerializeField]
		private MultiToast m_multiToastPrefab;
		
		[SerializeField]
		private RuntimeIdentity m_clueMatcherFactory;

		private Investigation m_investigation;
		private bool m_isProcessing = false;

		private void Start()
		{
			m_investigation = FindObjectOfType <Investigation> ();
			m_investigation.ClueDiscoveryRequested += EnqueClue;
			m_investigation.QuestionRaiseRequested += EnqueQuestion;
		}

		private void EnqueClue (Clue c)
		{
			// Only entries still waiting are checked, so a clue that an earlier toast already
			// showed can be queued again.
			bool clueMatches = m_queue.Where(x=>x.m_clue == c).Any();
			if(clueMatches) 
				return;  // If the investigation is doing something odd ignore it.
			
			QueuedEntity queueMe = new QueuedEntity();
			queueMe.m_clue = c;
			m_queue.Enqueue(queueMe);

			// Entries that arrive while a toast is on screen stay in the queue, and the running
			// coroutine starts a new pass for them when it finishes.
			if(!m_isProcessing)
				StartCoroutine(ProcessQueue());
		}

		private void EnqueQuestion (Question q)
		{
			QueuedEntity queueMe = new QueuedEntity();
			queueMe.m_question = q;
			m_queue.Enqueue(queueMe);

			if(!m_isProcessing)
				StartCoroutine(ProcessQueue());
		}

		private IEnumerator ProcessQueue ()
		{
			m_isProcessing = true;
			if(ToastRequested!=null)
				ToastRequested();

			// ToastRequested handlers get one frame before the spawn point's active state is first
			// checked.
			yield return null;

			while(!m_spawnPoint.gameObject.activeInHierarchy)
			{
				yield return null;
			}

			var toast = Instantiate(m_multiToastPrefab) as MultiToast;
        	toast.Setup (m_queue, m_investigation);

	        toast.ClueMatcherRequested += () => 
	        {
                ReactionDriver.Fire(m_clueMatcherOpenRequestedReaction, this);

	        	if(ClueMatcherRequested!=null) 
					ClueMatcherRequested();

		        // The factory is looked up each time the toast fires, through whatever object
		        // currently claims m_clueMatcherFactory, and is given the toast's question at that
		        // moment.
		        var go = m_clueMatcherFactory.CurrentClaimant;
		        var factory = go.GetComponent<ClueMatcherFactory>();
				var question = toast.QuestionForClueMatcher;
				factory.MakeClueMatcher(m_investigation, question);
	        };
			
			var toastTransform = toast.GetComponent<Transform>();
			toastTransform.parent = m_spawnPoint;
			toastTransform.localPosition = Vector3.zero;
			toastTransform.localScale = Vector3.one;

			// Clearing after Setup ties everything queued so far to this toast, so later arrivals
			// wait for the next pass.
			m_queue.Clear();
			
			// we do have to wait for the onscreen multiToast to finish its life-cycle 
			// and report the total raised clues/questions.
			bool done = false;
			var cEvents = ComponentEvents.Get(toast.gameObject);
			cEvents.Destroyed += () =>
			{
				done = true;		
				if(QueueEmptied!=null)
					QueueEmptied();
			};

			if(MultiToastCreated!=null)
				MultiToastCreated(toast);
			
			// m_isProcessing stays true until the toast is destroyed, so the enqueue methods don't
			// start a second coroutine in the meantime.
			while(!done)
				yield return null;

			m_isProcessing = false;
			if(m_queue.Count > 0)
				StartCoroutine(ProcessQueue());
		}
	}
}
