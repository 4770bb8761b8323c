using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A puzzle part's position: its input's moves added within Min..Max, which outputs and drivers follow.
	/// </summary>
	public class Movable : MonoBehaviour
	{
		/// <summary>
		/// How much output a given amount of input gives (Value = output / input).
		/// </summary>
		[Serializable]
		public class MultiplierPair
		{
			public float m_thisMuchInput = 1f;
			public float m_thisMuchOutput = 1f;

			public float Value
			{
				get { return m_thisMuchOutput / m_thisMuchInput; }
			}
		}

		[SerializeField]
		private LinearInput m_input;
		[SerializeField]
		private float m_value;
		[SerializeField]
		private float m_min;
		[SerializeField]
		private float m_max = 1f;

		private LinearInput m_connectedInput;

		public event Action Moved;

		/// <summary>
		/// Raised with how far it actually moved, after clamping.
		/// </summary>
		public event Action<float> MovedByDelta;

		public float Value
		{
			get { return m_value; }
		}

		public float Min
		{
			get { return m_min; }
			set { m_min = value; }
		}

		public float Max
		{
			get { return m_max; }
			set { m_max = value; }
		}

		private void Start()
		{
			SetInput(m_input);
		}

		/// <summary>
		/// Disconnects the current input and connects this one (none when null).
		/// </summary>
		public void SetInput(LinearInput input)
		{
			if (m_connectedInput != null)
			{
				m_connectedInput.InputSent -= MoveBy;
				m_connectedInput.Disconnect();
			}

			m_input = m_connectedInput = input;

			if (input != null)
			{
				input.InputSent += MoveBy;
				input.Connect();
			}
		}

		public void OverwriteValue(float value)
		{
			MoveBy(value - m_value);
		}

		private void MoveBy(float delta)
		{
			float previous = m_value;
			m_value = Mathf.Clamp(m_value + delta, m_min, m_max);

			if (m_value != previous)
			{
				if (MovedByDelta != null)
				{
					MovedByDelta(m_value - previous);
				}

				if (Moved != null)
				{
					Moved();
				}
			}
		}
	}
}
