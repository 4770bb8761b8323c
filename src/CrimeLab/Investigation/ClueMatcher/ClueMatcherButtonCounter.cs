/*
 * Counts clues discovered and questions raised on an investigation and shows the count on a label.
 * It raises Incremented on each count and Cleared when the count is reset.
 */
using UnityEngine;
using System;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherButtonCounter : MonoBehaviour 
	{
		public event Action Incremented;
		public event Action Cleared;
		
		[SerializeField]
		private UILabel m_label;

		private int m_counter = 0;

		public void Setup(Investigation i)
		{
			// Either event adds exactly one to the count.
			i.ClueDiscovered += (Clue a) => Increment();
			i.QuestionRaised += (Question a) => Increment();
		}

		private void Increment()
		{
			m_counter++;
			m_label.text = m_counter.ToString();
			
			if(Incremented!=null)
				Incremented();
		}

		public void Clear()
		{
			m_counter = 0;
						
			if(Cleared!=null)
				Cleared();
		}	
	}
}
