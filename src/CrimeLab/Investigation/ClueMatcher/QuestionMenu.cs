using System.Collections.Generic;
using System;
using Belviro.Localisation;
using UnityEngine;
using System.Linq;
using Belviro;
using Belviro.Core;


namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionMenu : MonoBehaviour
	{
		public event Action<QuestionView, QuestionView> QuestionSelectionChanged;

		public event Action Destroyed;

		public void Setup(Investigation i)
		{
			//We're interested in Questions that are already raised
			foreach(Question q in i.Questions.Where(q => q.IsRaised))
				CreateView(q);

			//Listen for more Questions being raised
			i.QuestionRaised += CreateView;
			Destroyed += () => {i.QuestionRaised -= CreateView;};

			//Heading displays some string like "Answered 20 of 42 questions"
			NGUILocaliser localiser = m_headingLabel.GetComponent<NGUILocaliser>();
			Action<Question> setHeadingText = (Question q) =>
				localiser.SetStringFormatReplacements(
					m_questionViews.Count.ToString(),
					i.Questions.Count().ToString());
			setHeadingText(null);
			i.QuestionRaised += setHeadingText;
			Destroyed += () => {i.QuestionRaised -= setHeadingText;};
		}


		public void OnDestroy()
		{
			if (Destroyed != null)
            {
				Destroyed();
            }
		}

        private void CreateView(Question q)
        {
			//Create the QuestionView
			QuestionView view = Instantiate(m_questionViewPrefab) as QuestionView;
			view.Setup(q);

			//Parent it to the content panel, which is then scrollable
			Transform trans = view.transform;
			trans.parent = m_contentsPanel.transform;
			trans.localScale = Vector3.one;
			trans.localPosition = Vector3.zero;
			m_contentsPanel.Reposition();

			//Listen for clicks on it
			view.Clicked += () => ChangeSelectedQuestion(view);
			m_questionViews.Add(view);
		}


		/// <summary>
		/// Deselect the current QuestionView and highlight a new one
		/// </summary>
		private void ChangeSelectedQuestion(QuestionView view)
		{
			QuestionView oldView = m_currentSelection;

			//Do nothing if we're re-applying the current selection
			if(view == oldView)
				return;

			//Deselect the old one
			if(oldView != null)
			{
				oldView.MarkDeselected();
			}

			//Highlight the new one
			m_currentSelection = view;
			m_currentSelection.MarkSelected();
			
			//Notify listeners
			if(QuestionSelectionChanged != null)
				QuestionSelectionChanged(oldView, view);
		}

		
		[SerializeField]
		private QuestionView			m_questionViewPrefab	= null;
		[SerializeField]
		private UIGrid					m_contentsPanel			= null;
		[SerializeField]
		private UILabel					m_headingLabel			= null;
		private List<QuestionView>		m_questionViews			= new List<QuestionView>();
		

		private QuestionView			m_currentSelection		= null;
	}
}
