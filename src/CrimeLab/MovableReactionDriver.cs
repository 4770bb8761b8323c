using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Follows a Movable: reports its position and speed and runs the reactions as it starts or stops moving each way and reaches either end.
	/// </summary>
	public class MovableReactionDriver : MonoBehaviour
	{
		public Movable m_movable;
		public ScalarProperty m_speedProperty;
		public ScalarProperty m_positionProperty;
		public CompoundReaction m_movementPeriodStarted;
		public CompoundReaction m_movementPeriodFinished;
		public CompoundReaction m_forwardsMovementStarted;
		public CompoundReaction m_forwardsMovementStopped;
		public CompoundReaction m_backwardsMovementStarted;
		public CompoundReaction m_backwardsMovementStopped;
		public CompoundReaction m_opened;
		public CompoundReaction m_closed;

		private float m_frameDelta;
		private int m_direction;

		private void Start()
		{
			m_movable.MovedByDelta += OnMoved;
		}

		private void OnMoved(float delta)
		{
			m_frameDelta += delta;

			if (m_positionProperty != null)
			{
				m_positionProperty.NotifyChanged(m_movable.Value);
			}

			if (delta > 0f && m_movable.Value >= m_movable.Max)
			{
				ReactionDriver.Fire(m_opened, this);
			}
			else if (delta < 0f && m_movable.Value <= m_movable.Min)
			{
				ReactionDriver.Fire(m_closed, this);
			}
		}

		/// <summary>
		/// Once a frame, after the input and the reactions have moved it.
		/// </summary>
		private void LateUpdate()
		{
			int direction = Math.Sign(m_frameDelta);

			if (m_speedProperty != null && (direction != 0 || m_direction != 0))
			{
				m_speedProperty.NotifyChanged(m_frameDelta / Time.deltaTime);
			}

			if (direction != m_direction)
			{
				ReactionDriver.Fire(m_direction > 0 ? m_forwardsMovementStopped : m_direction < 0 ? m_backwardsMovementStopped : m_movementPeriodStarted, this);
				ReactionDriver.Fire(direction > 0 ? m_forwardsMovementStarted : direction < 0 ? m_backwardsMovementStarted : m_movementPeriodFinished, this);
				m_direction = direction;
			}

			m_frameDelta = 0f;
		}
	}
}
