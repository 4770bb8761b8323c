/*
 * Tints every listed sprite with one colour once the sibling QuestionClueSlots' Question is
 * answered, at once if already answered, otherwise on its Answered event.
 */
using System.Collections.Generic;

using UnityEngine;

using Belviro;
using Belviro.Core;



namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionClueSlotsGreenWhenAnswered : MonoBehaviour
	{
		private void Start()
		{
			QuestionClueSlots questionClueSlots = GetComponent<QuestionClueSlots>();
			Question question = questionClueSlots.Question;
			if (question.IsAnswered)
			{
				GoGreen();
			}
			question.Answered += GoGreen;
			ComponentEvents events = Belviro.Core.ComponentEvents.Get(gameObject);
			// Unsubscribing on destruction stops the Question from calling GoGreen on a destroyed
			// component.
			events.Destroyed += () => {question.Answered -= GoGreen;};
		}


		private void GoGreen()
		{
			foreach(UISprite sprite in m_sprites)
			{
				sprite.color = m_green;
			}
		}


		[SerializeField]
		private List<UISprite>	m_sprites	= null;
		[SerializeField]
		private Color			m_green		= default(Color);
	}
}
