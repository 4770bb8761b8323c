using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Passes its input on and, when an input period ends, moves its Movable to the nearest of its snap positions (or always to one).
	/// </summary>
	public class PositionSnapInputFilter : LinearInputFilter
	{
		[SerializeField]
		private Movable m_movable;

		/// <summary>
		/// Positions spread evenly from the movable's Min to its Max; fewer than 2 snaps nowhere.
		/// </summary>
		[SerializeField]
		private int m_numSnapPositions = 2;

		/// <summary>
		/// The position always snapped to, whatever the drag; -1 for the nearest.
		/// </summary>
		[SerializeField]
		private int m_alwaysSnapTo = -1;

		/// <summary>
		/// Drags do not move the movable: it snaps to the position nearest to where they would have taken it.
		/// </summary>
		[SerializeField]
		private bool m_overrideDrag;

		/// <summary>
		/// Movable units a second; 0 or less to take m_usingTime seconds instead.
		/// </summary>
		[SerializeField]
		private float m_usingSpeed = 5f;
		[SerializeField]
		private float m_usingTime = 1f;

		/// <summary>
		/// When above 0, the snap moves this much each frame instead.
		/// </summary>
		[SerializeField]
		private float m_stepAmount = -1f;

		private float m_dragged;
		private bool m_snapping;
		private float m_target;
		private float m_timedSpeed;

		public override void Connect()
		{
			base.Connect();
			m_input.InputPeriodStarted += OnInputPeriodStarted;
			m_input.InputPeriodEnded += OnInputPeriodEnded;
			m_input.InputSent += OnInputSent;
		}

		public override void Disconnect()
		{
			m_input.InputPeriodStarted -= OnInputPeriodStarted;
			m_input.InputPeriodEnded -= OnInputPeriodEnded;
			m_input.InputSent -= OnInputSent;
			base.Disconnect();
		}

		/// <summary>
		/// Retunes the snapping and snaps at once by the new values.
		/// </summary>
		public void MutateValues(int numSnapPositions, int alwaysSnapTo, bool overrideDrag, float usingSpeed, float usingTime, float stepAmount)
		{
			m_numSnapPositions = numSnapPositions;
			m_alwaysSnapTo = alwaysSnapTo;
			m_overrideDrag = overrideDrag;
			m_usingSpeed = usingSpeed;
			m_usingTime = usingTime;
			m_stepAmount = stepAmount;
			Snap();
		}

		private void OnInputPeriodStarted()
		{
			m_snapping = false;
			m_dragged = 0f;
			SendInputPeriodStarted();
		}

		private void OnInputSent(float input)
		{
			m_dragged += input;
			if (!m_overrideDrag)
			{
				SendInput(input);
			}
		}

		private void OnInputPeriodEnded()
		{
			SendInputPeriodEnded();
			Snap();
		}

		private void Snap()
		{
			float reached = m_overrideDrag ? m_movable.Value + m_dragged : m_movable.Value;
			m_dragged = 0f;
			if (m_numSnapPositions < 2)
			{
				return;
			}

			float spacing = (m_movable.Max - m_movable.Min) / (m_numSnapPositions - 1);
			int index = m_alwaysSnapTo >= 0 ? m_alwaysSnapTo : Mathf.RoundToInt((reached - m_movable.Min) / spacing);
			m_target = m_movable.Min + Mathf.Clamp(index, 0, m_numSnapPositions - 1) * spacing;
			m_timedSpeed = Mathf.Abs(m_target - m_movable.Value) / m_usingTime;
			m_snapping = true;
		}

		private void Update()
		{
			if (!m_snapping)
			{
				return;
			}

			float remaining = m_target - m_movable.Value;
			float step = m_stepAmount > 0f ? m_stepAmount : (m_usingSpeed > 0f ? m_usingSpeed : m_timedSpeed) * Time.deltaTime;
			if (Mathf.Abs(remaining) <= step)
			{
				m_snapping = false;
				InputFilterApplied();
			}
			SendInput(Mathf.Clamp(remaining, -step, step));
		}
	}
}
