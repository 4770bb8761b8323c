/*
 * Shows one Question as a selectable list entry with a localised summary label, a state icon and a
 * background sprite. Setup subscribes to the question's Answered, AnalysisCompletedWithFailure and
 * AnalysisStarted events, and the Destroyed event raised in OnDestroy undoes each subscription.
 * Answered shows the completed icon. A failed analysis shows the wrong icon until the next
 * analysis starts, and otherwise selection picks the highlighted or normal icon. Clicks from NGUI
 * raise Clicked, the owner calls MarkSelected and MarkDeselected, and MarkedSelected lets other
 * components react.
 */
using System.Linq;
using System;
using Belviro;
using Belviro.Localisation;

using UnityEngine;
using CrimeLab.Investigation;


namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionView : MonoBehaviour
	{
		public event Action Clicked;

		public event Action MarkedSelected;

		public event Action MarkedAnswered;

		public event Action Destroyed;

		public Question Question { get; private set; }

		public bool IsSelected { get; private set; }

		public bool IsWrong { get; private set; }

		
		public void Awake()
		{
			IsSelected = false;
		}


		public void Start()
		{
			UIEventListener uiEventListener = UIEventListener.Get(gameObject);
			// The clicked GameObject is discarded, so listeners only learn that this entry was
			// clicked.
			uiEventListener.onClick += (GameObject g) =>
			{
				if(Clicked != null)
				{
					Clicked();
				}
			};
		}

		
		public void Setup(Question q)
		{
			Question = q;

			m_label.GetComponent<NGUILocaliser>().SetNamedTextKey(q.SummaryKey);

			q.Answered += MarkAnswered;
			Destroyed += () => {q.Answered -= MarkAnswered;};
			// A question answered before this view existed gets the completed icon at once,
			// because the Answered event will not fire for it.
			if(this.Question.IsAnswered)
				MarkAnswered();

			Action markWrong = () => 
			{
				IsWrong = true;
				m_icon.spriteName = m_iconWrongSpriteName;
			};
			q.AnalysisCompletedWithFailure += markWrong;
			Destroyed += () => {q.AnalysisCompletedWithFailure -= markWrong;};
            // Hack Fix #65321
            if(!q.SuggestedClues.Contains(null) && !q.IsAnswered)
            { 
            	// When no suggested clue slot is null (including when there are none) and the
            	// question is unanswered, the entry starts out marked wrong, as if an analysis had
            	// already failed.
            	markWrong();
            }

			Action clearWrong = () => 
			{
				if(IsWrong)
				{
					IsWrong = false;
					// For example, a wrong entry that is currently selected returns to the
					// highlighted icon when a new analysis starts.
					m_icon.spriteName = IsSelected ? m_iconHighlightedSpriteName : m_iconNormalSpriteName;
				}
			};
			q.AnalysisStarted += clearWrong;
			Destroyed += () => {q.AnalysisStarted -= clearWrong;};
		}

		
		public void OnDestroy()
		{
			if (Destroyed != null)
            {
				Destroyed();
            }
		}


		/// <summary>
		/// Passes straight to the Question, so Setup must have run first or Question is still null.
		/// </summary>
		public void SuggestClue(int index, Clue c)
		{
			Question.SuggestClue(index, c);
		}


		private void MarkAnswered()
		{
			m_icon.spriteName = m_iconCompletedSpriteName;
			// most recently increased to provide event for opacity of completed questions (BUG: 27069)
			if(MarkedAnswered != null)
				MarkedAnswered();
		}


		public void MarkSelected()
		{
			Logging.Log(string.Format("QuestionView \"{0}\" marked as selected", name));

			//Replace the background with a highlighted sprite
			m_background.spriteName = m_bgSelectedSprite;
			IsSelected = true;

			//Only replace the icon with a highlighted sprite if we're not completed
			if(!Question.IsAnswered && !IsWrong)
				m_icon.spriteName = m_iconHighlightedSpriteName;

			//Let the clues be filtered properly in ClueMenu
			if(MarkedSelected != null)
				MarkedSelected();
		}


		public void MarkDeselected()
		{
			Logging.Log(string.Format("QuestionView \"{0}\" marked as deselected", name));

			//Replace the background with a grey sprite
			m_background.spriteName = m_bgDeselectedSprite;
			IsSelected = false;

			//Only replace the icon with a normal sprite if we're not completed
			if(!Question.IsAnswered && !IsWrong)
				m_icon.spriteName = m_iconNormalSpriteName;
		}

		
		[SerializeField]
		private UILabel		m_label						= null;
		[SerializeField]
		private UISprite	m_icon						= null;
		[SerializeField]
		private string		m_iconNormalSpriteName		= null;
		[SerializeField]
		private string		m_iconHighlightedSpriteName	= null;
		[SerializeField]
		private string		m_iconCompletedSpriteName	= null;
		[SerializeField]
		private string		m_iconWrongSpriteName		= null;
		[SerializeField]
		private UISprite	m_background				= null;
		[SerializeField]
		private string		m_bgSelectedSprite			= null;
		[SerializeField]
		private string		m_bgDeselectedSprite		= null;
	}
}
