/*
 * The icon for one question on the deduction map, placed where its point is among the point's
 * siblings. Its sprite follows the question's state, and answered takes precedence over raised; it
 * is redrawn on each Raised or Answered event. A highlight object shows whether it is selected.
 */
using System;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	/// <summary>
	/// A question's icon on the deduction map: shows whether it is unraised, raised or answered, and whether it is selected.
	/// </summary>
	public class DeductionMapQuestionIcon : MonoBehaviour
	{
		[SerializeField]
		private string m_unraisedSpriteName;

		[SerializeField]
		private string m_raisedSpriteName;

		[SerializeField]
		private string m_answeredSpriteName;

		[SerializeField]
		private GameObject m_selectionHighlight;

		public event Action Clicked;

		public Question Question { get; private set; }

		public void Setup(DeductionMapQuestionPoint point)
		{
			var q = point.Question;
			Question = q;
			name = string.Format("DeductionMapQuestionIcon for \"{0}\"", q.name);
			// The icon is parented to the point's parent, not to the point, and given the point's
			// local position, so it lands where the point sits.
			transform.parent = point.transform.parent;
			transform.localPosition = point.transform.localPosition;
			transform.localScale = Vector3.one;

			var sprite = GetComponent<UISprite>();
			Action showState = () =>
			{
				sprite.spriteName = q.IsAnswered ? m_answeredSpriteName : q.IsRaised ? m_raisedSpriteName : m_unraisedSpriteName;
			};

			q.Raised += showState;
			q.Answered += showState;
			// Unsubscribing on destroy keeps the question's events from running the closure
			// against this icon's destroyed sprite.
			ComponentEvents.Get(gameObject).Destroyed += () =>
			{
				q.Raised -= showState;
				q.Answered -= showState;
			};
			showState();
			MarkSelected(false);

			UIEventListener.Get(gameObject).onClick += go =>
			{
				if (Clicked != null)
				{
					Clicked();
				}
			};
		}

		public void MarkSelected(bool selected)
		{
			m_selectionHighlight.SetActive(selected);
		}
	}
}
