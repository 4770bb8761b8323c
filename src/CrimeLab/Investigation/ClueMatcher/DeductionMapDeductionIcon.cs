// SKELETON(investigation): a deduction's icon on the deduction map: Setup places it at its point and takes the point's Deduction; it looks locked until unveiled (already unveiled for deductions made before the map opened), ChangeToScrenShot shows the deduction's screenshot, the Mark methods raise UnveilStarted/Unveiled, and a tap raises Clicked.
using System;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class DeductionMapDeductionIcon : MonoBehaviour
	{
		public event Action UnveilStarted;

		public event Action Unveiled;

		public event Action Clicked;

		public Deduction Deduction
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public bool IsUnveiled
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public bool IsLocked
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public void Setup(DeductionMapDeductionPoint point)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void MarkUnveilStarted()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void ChangeToScrenShot()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void MarkUnveilComplete()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
