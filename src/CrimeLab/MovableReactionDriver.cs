// SKELETON(inventory): watches a Movable, writes its speed and position into the two scalar properties, and fires the compound reactions on movement start/finish, forwards/backwards start/stop, fully opened and fully closed.
using UnityEngine;

namespace CrimeLab
{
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
	}
}
