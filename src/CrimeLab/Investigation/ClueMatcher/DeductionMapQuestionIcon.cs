// SKELETON(investigation): a question's icon on the deduction map: Setup places it under its point's parent at the point's position and takes the point's Question; shows the unraised/raised/answered look, highlights when selected, and raises Clicked on a tap.
using System;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class DeductionMapQuestionIcon : MonoBehaviour
	{
		public event Action Clicked;

		public Question Question
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public void Setup(DeductionMapQuestionPoint point)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void MarkSelected(bool selected)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
