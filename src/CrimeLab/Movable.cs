// SKELETON(inventory): a puzzle part's position value: SetInput connects a LinearInput (null disconnects) whose InputSent deltas it adds, clamped to Min..Max, raising MovedByDelta(actual delta) and Moved; OverwriteValue sets it directly.
using System;
using UnityEngine;

namespace CrimeLab
{
	public class Movable : MonoBehaviour
	{
		/// <summary>
		/// How much output a given amount of input gives (Value = output / input).
		/// </summary>
		[Serializable]
		public class MultiplierPair
		{
			public float m_thisMuchInput;
			public float m_thisMuchOutput;

			public float Value
			{
				get { throw new System.NotImplementedException("skeleton"); }
			}
		}

		public event Action Moved;

		public event Action<float> MovedByDelta;

		public float Value
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public float Min
		{
			set { throw new System.NotImplementedException("skeleton"); }
		}

		public float Max
		{
			set { throw new System.NotImplementedException("skeleton"); }
		}

		public void SetInput(LinearInput input)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void OverwriteValue(float value)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
