/*
 * Keeps a UISprite's sprite name matching whether a Question is answered. Setup applies it once
 * and again on each Answered event, and OnDestroy raises Destroyed so the subscription is removed.
 */
using System;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionClueSlotsSideBar : MonoBehaviour
	{
		public event Action Destroyed;

		public void Setup(Question q)
		{
			UISprite sprite = GetComponent<UISprite>();
			
			Action setColor = () =>
			{
				string toSet = !q.IsAnswered ? m_unansweredSprite : m_answeredSprite;
				sprite.spriteName = toSet;
			};
			setColor();
			q.Answered += setColor;
			Destroyed += () => {q.Answered -= setColor;};
		}


		public void OnDestroy()
		{
			if (Destroyed != null)
            {
				Destroyed();
            }
		}


		[SerializeField]
		private string	m_unansweredSprite	= null;
		[SerializeField]
		private string	m_answeredSprite	= null;
	}
}
