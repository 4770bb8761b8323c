/*
 * Tracks one investigation question as it is raised, as clues are suggested into its slots, as it
 * is analysed and as it is answered, and reports each stage through events. Raising takes two
 * steps: attached reactions call RequestRaise, which announces the request once, and other code
 * later calls MarkRaised to set the flag and the timestamp. Suggestions fill one slot per clue.
 * Once every slot is filled, a timed analysis compares the suggested set with the clue set and
 * answers the question on a match. The answered and raised flags and both timestamps are saved and
 * restored through scene capture.
 */
using CrimeLab;
using Belviro;
using Belviro.SceneCapture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab.Investigation
{	
	public class Question : MonoBehaviour, IObjectCapture
	{
		/// <summary>
		/// Static hook invoked at the end of each instance's Start, so listeners can collect
		/// questions as they initialise.
		/// </summary>
		public static Action<Question> Created = null;
		
		#region EVENTS
		
		public event Action RaiseRequested = null;
		public event Action Raised = null;
		public event Action PreRaiseFixup = null;
		public event Action RaiseNotificationCompleted = null;
		public event Action Answered = null;
		public event Action AnsweredAndGuiDismissed = null;
		public event Action AnalysisStarted = null;
		public event Action<float> AnalysisProgression = null;
		public event Action<bool> AnalysisCompletedWithResult = null;
		public event Action AnalysisCompleted = null;
		public event Action AnalysisCompletedWithFailure = null;
		public event Action<Clue> ClueDiscovered = null;
		public event Action<int,Clue,Clue> ClueSuggested = null;
		public event Action ClueSuggestedNoParams = null;
		
		#endregion
		
		
		#region INTERNAL_VARS
		
		/// <summary>
		/// Set by RequestRaise so that a second request is rejected even before MarkRaised runs; it
		/// is never cleared or saved.
		/// </summary>
		private bool RaiseAlreadyRequested = false;

		#endregion
		
		#region PRIVATE_MEMBERS
		
		[SerializeField] private string m_summaryStringKey = null;
		[SerializeField] private List<Clue> m_clues = new List<Clue>();
		/// <summary>
		/// One entry per clue, filled with nulls in Start; a null entry is an empty slot.
		/// </summary>
		private List<Clue> m_suggestedClues = new List<Clue>();
		[SerializeField] private Transform m_worldSpacePoint;
		
		[SerializeField] private Reaction m_raisedUpon = null;
		[SerializeField] private Reaction.Moment m_raisedUponMoment = Reaction.Moment.COMPLETION;
		[SerializeField] private Belviro.Core.RuntimeIdentity m_raisedUponRuntime = null;
		[SerializeField] private Reaction.Moment m_raisedUponRuntimeMoment = Reaction.Moment.COMPLETION;
		[SerializeField] private List<RuntimeIDReaction> m_raisedUponList = new List<RuntimeIDReaction>();

		#endregion
		
		#region PROPERTIES
		public bool IsRaised { get; private set; }
		public DateTime RaisedDateTime { get; private set; }
		public DateTime SelectedDateTime { get; private set; }

		public bool IsAnswered { get;  private set; }
		public bool IsAnalysing { get; private set; }
		public string SummaryKey { get { return m_summaryStringKey; } }
		public IEnumerable<Clue> Clues { get { return m_clues; } }
		public int NumClues { get { return m_clues.Count; } }
		public Transform WorldSpacePoint { get { return m_worldSpacePoint; } set { m_worldSpacePoint = value; } }
		
		public IEnumerable<Clue> SuggestedClues { get { return m_suggestedClues; } }
		/// <summary>
		/// Counts the slots holding a clue that is in the correct list; empty slots do not count.
		/// </summary>
		public int NumSuggestedCorrect { get { return (m_suggestedClues.Where( x => m_clues.Contains(x) ).Count()); } }
		
		public bool HasFullSuggesions
		{
			get
			{
				bool hasNullSlots = SuggestedClues.Where(slot => (slot == null)).Any();
				bool noSlotsAreNull = (hasNullSlots == false);
				return noSlotsAreNull;
			}
		}
		
		#endregion

		#region METHODS
		
		public void Start()
		{
			IsRaised = false;
			IsAnalysing = false;

			// MaxValue stands for "not yet" until MarkRaised, MarkSelected or a loaded capture
			// sets a real time.
			RaisedDateTime = DateTime.MaxValue;
			SelectedDateTime = DateTime.MaxValue;

			if (Clues.Count() < 1)
			{
				Logging.LogError(string.Format("No Clues for Question \"{0}\"", name));
			}
			
			for (int i = 0; i < Clues.Count(); ++i)
			{
				m_suggestedClues.Add(null);
			}

			AnalysisCompletedWithResult += (bool a) =>
			{
				if (AnalysisCompleted != null) { AnalysisCompleted(); }
			};

			ConnectRaiseListeners();
			
			ClueSuggested += (int a, Clue b, Clue c) =>
			{
				if (ClueSuggestedNoParams != null) { ClueSuggestedNoParams(); }
			};

			if (Created != null)
			{
				Created (this);
			}
		}
		
		void ConnectRaiseListeners()
		{
			// Three independent raise sources; whichever fires calls RequestRaise, and its guard
			// drops any repeats.
			Reaction.AttachListener(m_raisedUpon, m_raisedUponMoment, new Action(RequestRaise));
			Belviro.Core.RuntimeIdentity.WhenResolved(m_raisedUponRuntime, (GameObject go) => 
			{
				Reaction r = go.GetComponent<Reaction>();
				r.AttachListener(m_raisedUponRuntimeMoment, new Action(RequestRaise));
			});
			RuntimeIDReaction.AttachListeners(m_raisedUponList, new Action(RequestRaise));
		}

		public void RequestRaise()
		{
			Logging.Log(string.Format("Raising Question \"{0}\"", name));
			
			if (IsRaised || RaiseAlreadyRequested)
			{
				Logging.LogWarning(string.Format("Duplicate call to RequestRaise() on Question {0}", name));
				return;
			}
			
			if (PreRaiseFixup != null) { PreRaiseFixup(); }
			RaiseAlreadyRequested = true;
			if (RaiseRequested != null) { RaiseRequested(); }
		}

		/// <summary>
		/// Does not check RaiseAlreadyRequested, so a question can be marked raised without a prior
		/// request.
		/// </summary>
		public void MarkRaised()
		{
			if (IsRaised)
			{
				Logging.LogWarning(string.Format("Duplicate call to Raise() on Question {0}", name));			
				return;
			}
			IsRaised = true;
			RaisedDateTime = DateTime.Now;
			if (Raised != null) { Raised(); }
		}
		
		public void MarkRaiseNotificationCompleted()
		{
			if (RaiseNotificationCompleted != null) { RaiseNotificationCompleted(); }
		}
		
		public void SuggestClue(int index, Clue c)
		{	
			if (IsAnswered == true) {
				return;
			}

			// A clue may occupy only one slot, so suggesting a clue that is already placed throws,
			// even into its own slot; passing null clears a slot.
			if (c != null && SuggestedClues.Contains(c))
			{
				throw new ApplicationException(string.Format("SuggestClue \"{0}\" on Question \"{1}\", when already suggested", c.name, this.name));
			}

			// index must be below the clue count, because Start creates exactly one slot per clue.
			Clue oldClue = m_suggestedClues[index];
			m_suggestedClues[index] = c;
			
			if (ClueSuggested != null) { ClueSuggested(index, oldClue, c); }
			
			bool hasNullSlots = m_suggestedClues.Where(x => (x == null)).Any();
			bool noSlotsAreNull = (hasNullSlots == false);
			
			if (noSlotsAreNull)
			{
				// Whenever all slots are filled, any running analysis is stopped and restarted, so
				// changing a filled slot restarts the full three-second wait.
				StopCoroutine("Analyze");
				StartCoroutine("Analyze");
			}
		}
		
		IEnumerator Analyze()
		{
			Logging.Log(string.Format("Question \"{0}\" analyzing", name));
			if (AnalysisStarted != null) { AnalysisStarted(); }
			
			// Reports progress from 0 to 1 over three seconds of frame time; with 1.5 seconds
			// left, 1 - 1.5/3 gives 0.5.
			float remainder = 3.0f;
            while (remainder >= 0)
			{
				float val = remainder / 3.0f;
                val = 1.0f - val;
                val = Mathf.Clamp01(val);
				
				if (AnalysisProgression != null) { AnalysisProgression(val); }
				
				remainder -= Time.deltaTime;
				yield return null;
			}
			
			// A match means the slots and the clue list hold the same clues in any order. A slot
			// cleared during analysis leaves a null that counts as an extra, so the result is a
			// failure.
			bool noMissing = !Clues.Where(x => !m_suggestedClues.Contains(x)).Any();
			bool noExtras = !m_suggestedClues.Where(x => !Clues.Contains(x)).Any();
			bool match = noMissing && noExtras;
			
			Logging.Log(string.Format("Question \"{0}\" alaysis complete ({1})", name, match.ToString()));
			
			if (AnalysisCompletedWithResult != null) { AnalysisCompletedWithResult(match); }		
			
			if (match)
			{
				Answer();
			}
			else
			{
				if (AnalysisCompletedWithFailure != null) { AnalysisCompletedWithFailure(); }
			}
		}
		
		void Answer()
		{
			// Every correct clue must already be discovered; otherwise this throws out of the
			// analysis coroutine and IsAnswered stays false.
			bool unDiscoveredClues = m_clues.Where(c => c.IsDiscovered == false).Any();
			if (unDiscoveredClues == true)
			{
				throw new ApplicationException(string.Format("Question \"{0}\" called to Answer, but not all clues are discovered", name));
			}
			
			IsAnswered = true;
			
			if (Answered != null) { Answered(); }
		}
		
		/// <summary>
		/// Runs the iterator up to its first yield, inside the try. Disposing the returned object
		/// runs the finally and fires AnsweredAndGuiDismissed, so the event waits until the caller
		/// disposes it.
		/// </summary>
		public IDisposable MarkGuiDismissed()
		{
			IEnumerator<object> e = GuiDismissedInternal();
			e.MoveNext();
			return e;
		}
		
		IEnumerator<object> GuiDismissedInternal()
		{
			try
			{
				yield return null;
			}
			finally
			{
				if (AnsweredAndGuiDismissed != null) { AnsweredAndGuiDismissed(); }
			}
		}
		
		public int OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative<bool>("answered", IsAnswered);
			saver.SaveNative<bool>("raised", IsRaised);
			saver.SaveNative<DateTime>("RaisedDateTime", RaisedDateTime);
			saver.SaveNative<DateTime>("SelectedDateTime", SelectedDateTime);
			// Capture format version 1; OnCaptureLoad reads the timestamps only for version 1 or
			// later.
			return 1;
		}
		
		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			IsAnswered = loader.LoadNative<bool>("answered");
			IsRaised = loader.LoadNative<bool>("raised");
			if (version >= 1) {
				RaisedDateTime = loader.LoadNative<DateTime> ("RaisedDateTime");
				SelectedDateTime = loader.LoadNative<DateTime> ("SelectedDateTime");
			} else {
				// Older captures have no timestamps, so a raised question takes the load time and
				// SelectedDateTime keeps its current value.
				DateTime now = DateTime.Now;
				RaisedDateTime = IsRaised ? now : RaisedDateTime;
			} 
		}

		public void MarkSelected(){
			SelectedDateTime = DateTime.Now;
		}

		#endregion
	}
}
