/*
 * Fires this interaction whenever the referenced Question raises Answered, subscribing in Start.
 */
using CrimeLab;
using CrimeLab.Investigation;
using UnityEngine;

namespace CrimeLab.Investigation
{
	public class QuestionAnsweredInteraction : CrimeLab.Interaction
	{
		[SerializeField] Question m_question = null;

		public void Start() 
		{
			m_question.Answered += this.Fire;
		}
	}
}
