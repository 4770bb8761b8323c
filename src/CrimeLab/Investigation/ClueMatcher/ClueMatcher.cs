/*
 * Runs a clue-matching screen for one investigation. Setup wires the deduction map, spawns a clue
 * menu that slides in, and then emulates a click on a starting question. Each question selection
 * change marks the question selected, brings the menu's selected clues in line with the new
 * question's suggested clues, rebuilds the clue slots panel and raises ClueSlotsRecreated. While a
 * deduction unveils or a slot analysis runs, UI camera input is blocked and back presses are
 * swallowed. Start swaps this screen's drag thresholds onto the UI camera, and OnDestroy puts the
 * cached values back before raising Destroyed.
 */
using UnityEngine;
using System;
using System.Linq;
using Belviro;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcher : MonoBehaviour 
	{
		public event Action Destroyed;
		/// <summary>
		/// Raised after the new slots are set up and stored, so QuestionClueSlots already returns
		/// the new panel.
		/// </summary>
		public event Action ClueSlotsRecreated;

		[SerializeField]
		private UIWidget m_mainPanel;

		[SerializeField]
		private DeductionMap m_deductionMap;

		[SerializeField]
		private ClueMenu m_clueMenuPrefab;

		[SerializeField]
		private UIWidget m_clueMenuSpawnPoint;
		private ClueMenu m_clueMenu;
		
		[SerializeField]
		private QuestionClueSlots m_clueSlotsPrefab;
		private QuestionClueSlots m_clueSlotsInstance;
		
		[SerializeField]
		private Transform m_clueSlotsSpawnPoint;
		
		[SerializeField]
		private ClueMatcherDebugUnlockAllButton m_unlockButton;
		
		[SerializeField]
		private Collider m_closeButton;

		[SerializeField]
		private float m_mouseDragThreshold = 4f;
		
		[SerializeField]
		private float m_touchDragThreshold = 4f;

		public DeductionMap DeductionMap { get { return m_deductionMap; } }
		public QuestionClueSlots QuestionClueSlots { get { return m_clueSlotsInstance; } }
        public Collider CloseButton { get { return m_closeButton; } }
        public Investigation Investigation { get; private set; }

		private IDisposable m_currentRegistration;
		
		/// <summary>
		/// A value of -1 means nothing was cached, so OnDestroy leaves the camera's thresholds
		/// alone.
		/// </summary>
		private float m_cachedMouseDragThreshold = -1f;
		private float m_cachedTouchDragThreshold = -1f;

		void Start()
		{
			var cam = UICamera.eventHandler;
			if(cam != null)
			{
				m_cachedMouseDragThreshold = cam.mouseDragThreshold;
				m_cachedTouchDragThreshold = cam.touchDragThreshold;

				cam.mouseDragThreshold = m_mouseDragThreshold;
				cam.touchDragThreshold = m_touchDragThreshold;
			}
			else
			{
				m_cachedMouseDragThreshold = -1;
				m_cachedTouchDragThreshold = -1;
			}
		}

		public void Setup (Investigation i, Question q)
		{
			Investigation = i;

			SetupDeductionMap(i);
			SetupClueMenu(i);

			if(m_unlockButton != null)
			{
				m_unlockButton.Setup(i);
			}
			
			if(m_closeButton != null)
			{
				// Closing destroys the whole matcher, which runs OnDestroy and raises Destroyed.
				UIEventListener.Get(m_closeButton.gameObject).onClick += (a) => Destroy(gameObject);
			}
            // Done last, so the selection handler and the clue menu already exist if the emulated
            // click raises QuestionSelectionChanged.
            SetupInitialSelectedQuestion(i, q);
		}

        private void SetupClueMenu(Investigation i)
        {
            m_clueMenu = Instantiate(m_clueMenuPrefab) as ClueMenu;
            m_clueMenu.transform.parent = m_clueMenuSpawnPoint.transform;
            m_clueMenu.transform.localPosition = Vector3.zero;
            m_clueMenu.transform.localScale = Vector3.one;
            m_clueMenu.GetComponent<UIWidget>().SetAnchor(m_clueMenuSpawnPoint.transform);

            m_clueMenu.Setup(i);

            // The tween sits on the spawn point and removes itself when it finishes. With the
            // spawn point at local y = 0, it slides from y = -320 up to 0 over half a second.
            var tp = m_clueMenuSpawnPoint.gameObject.AddComponent<TweenPosition>();
            tp.to = m_clueMenuSpawnPoint.transform.localPosition;
            tp.from = tp.to - new Vector3(0, 320, 0);
            tp.duration = 0.5f;
            tp.AddOnFinished(new EventDelegate(() => Destroy(tp)));
            tp.PlayForward();
        }

        private void SetupInitialSelectedQuestion(Investigation i, Question q)
        {
            var selectMe = SelectInitialQuestion(i, q);
            m_deductionMap.EmulateClickFor(selectMe);
        }

        /// <summary>
        /// Tries three choices in priority order and returns the first hit. A null result is passed
        /// straight to EmulateClickFor.
        /// </summary>
        private Question SelectInitialQuestion(Investigation i, Question q)
        {
            // 1) if we've been handed a question, then use it
            if(q != null) return q;

            var now = DateTime.Now;

            // 2) if there are questions that have been selected, use the latest one
            var qLatestSelected = i.Questions
                .Where(x => x.SelectedDateTime <= now)
                .OrderByDescending(x => x.SelectedDateTime)
                .FirstOrDefault();
            if (qLatestSelected != null) return qLatestSelected;

            // 3) if there are questions raised, and not yet answered, use the latest one
            var qLatestRaised = i.Questions
                .Where(x => x.IsRaised)
                .Where(x => !x.IsAnswered)
                .OrderByDescending(x => x.RaisedDateTime)
                .FirstOrDefault();
            if (qLatestRaised != null) return qLatestRaised;

            // otherwise, pick some previously answered question
            // (by leaving the question as null)
            return null;
        }

		public void OnDestroy()
		{
			var cam = UICamera.eventHandler;
			if(cam != null)
			{
				if(m_cachedMouseDragThreshold >= 0f)
					cam.mouseDragThreshold = m_cachedMouseDragThreshold;
				if(m_cachedTouchDragThreshold >= 0f)
					cam.touchDragThreshold = m_cachedTouchDragThreshold;
			}

			m_cachedMouseDragThreshold = -1f;
			m_cachedTouchDragThreshold = -1f;

			if(Destroyed!=null)
				Destroyed();
		}

		private void SetupDeductionMap (Investigation i)
		{
			m_deductionMap.Setup(i);
			m_deductionMap.QuestionSelectionChanged += OnQuestionSelectionChanged;

            // One variable is shared by both handlers. Unveil start takes a camera blocker and
            // unveil end disposes it, so UI camera input stays blocked in between.
            IDisposable dispoable = null;
			m_deductionMap.DeductionUnveilStarted += (a) =>
			{
                dispoable = DisposableUICameraBlocker.Request();
			};
			
			m_deductionMap.DeductionUnveiled += (a) =>
			{
                dispoable.Dispose();
			};
		}
		
		private void OnQuestionSelectionChanged (Question prev, Question current)
		{
			if(current!=null)
				current.MarkSelected();
			
			ChangeClueMenuSelection (prev, current);
			RecreateClueSlots(prev, current);
		}

		/// <summary>
		/// Works by set difference on suggested clues. With prev {A, B} and current {B, C}, A is
		/// deselected, C is selected and B is left untouched. Null clues are skipped, a null prev
		/// deselects nothing, and a null current selects nothing.
		/// </summary>
		private void ChangeClueMenuSelection(Question prev, Question current)
		{
			if(prev!=null)
			{
				var remove = prev.SuggestedClues
								.Where(x => x!=null)
								.Where(x => !(current!=null) || !current.SuggestedClues.Contains(x));
				foreach(var clue in remove)
				{
					m_clueMenu.DeselectClue(clue);
				}
			}
			
			if(current!=null)
			{
				var add = current.SuggestedClues
								.Where(x => x!=null)
								.Where(x => !(prev!=null) || !prev.SuggestedClues.Contains(x));
				foreach(var clue in add)
				{
					m_clueMenu.SelectClue(clue);
				}
			}
		}

		/// <summary>
		/// Destroys any current panel and builds a fresh one for q under the spawn point, anchored
		/// to it and set up with the clue menu.
		/// </summary>
		private void RecreateClueSlots(Question prev, Question q)
		{
			if(m_clueSlotsInstance != null)
			{
				Destroy(m_clueSlotsInstance.gameObject);
			}

			var qClueSlots = Instantiate(m_clueSlotsPrefab) as QuestionClueSlots;
			var tf = qClueSlots.transform;
			tf.parent = m_clueSlotsSpawnPoint.transform;
			tf.localScale = Vector3.one;
			tf.localPosition = Vector3.zero;
			
			var anchor = qClueSlots.GetComponent<UIWidget>();
			anchor.SetAnchor(m_clueSlotsSpawnPoint);
			
			qClueSlots.Setup(q, m_clueMenu);

			m_clueSlotsInstance = qClueSlots;

			// Keeps the menu in step with slot edits: the clue leaving a slot is deselected and
			// the clue entering it is selected.
			qClueSlots.SlotIndexSet += (int slot, Clue prevClue, Clue currentClue) =>
			{				
				if(prevClue!=null)
				{
					m_clueMenu.DeselectClue(prevClue);
				}
				if(currentClue!=null)
				{
					m_clueMenu.SelectClue(currentClue);
				}
			};

            SetupAnalysisDisablesCamera(qClueSlots);
			SetupAnalysisDisablesBackButton(qClueSlots);

			if(ClueSlotsRecreated!=null)
				ClueSlotsRecreated();
		}

        /// <summary>
        /// Each panel gets its own blocker variable, so input is blocked from analysis start until
        /// that analysis completes.
        /// </summary>
        private void SetupAnalysisDisablesCamera(QuestionClueSlots slots)
        {            
            IDisposable dispoable = null;

            var analysis = slots.AnalysisSummary;
            analysis.AnalysisStarted += () =>
            {
                dispoable = DisposableUICameraBlocker.Request();
            };

            analysis.AnalysisCompleted += () =>
            {
                dispoable.Dispose();
            };
        }

        private void SetupAnalysisDisablesBackButton(QuestionClueSlots slots)
        {            
            var analysis = slots.AnalysisSummary;
            // Any held registration is disposed before a new one is pushed, so this matcher holds
            // at most one ignore handler.
            analysis.AnalysisStarted += () =>
            {
				if(m_currentRegistration != null)
				{
					m_currentRegistration.Dispose();
					m_currentRegistration = null;
				}
				
				m_currentRegistration = BackButton.PushHandler(BackButtonPressIgnore);
            };
			
            analysis.AnalysisCompleted += () =>
            {
				if(m_currentRegistration != null)
				{
					m_currentRegistration.Dispose();
					m_currentRegistration = null;
				}
            };
        }

		/// <summary>
		/// Pushed as the back-button handler during analysis. It only logs, so the press has no
		/// other effect.
		/// </summary>
		private void BackButtonPressIgnore()
		{
			Logging.Log("ClueMatcher: Ignoring back button press.");
		}
	}
}
