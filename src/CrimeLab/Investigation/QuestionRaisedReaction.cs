/*
 * Runs as a reaction that asks its Question to raise unless it is already raised, then finishes at
 * once; Start throws if no Question is assigned.
 */
using Belviro;
using CrimeLab.Investigation;
using System.Collections;
using UnityEngine;

namespace CrimeLab.Investigation
{
	
	public class QuestionRaisedReaction : Reaction
	{
		[SerializeField] private Question m_question = null;
		
		public new void Start()
		{
			base.Start();
			
			if (m_question == null)
			{
				throw new System.ApplicationException (string.Format ("Question not set on QuestionRaisedReaction \"{0}\"" , name));
			}
		}
		
		protected override IEnumerator _React ()
		{
			if (m_question.IsRaised == false)
			{
				m_question.RequestRaise();
			}
			yield break;
		}
	}
}
