using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Turns its target about the pivot's z axis by the Movable's moves (in degrees) times the multiplier.
	/// </summary>
	public class OutputAsTurn : LinearOutput
	{
		[SerializeField]
		private Transform m_target;
		[SerializeField]
		private Transform m_pivot;

		protected override void DoOutput(Movable m, float delta)
		{
			if (m_reliesOn != null && !m_reliedInputSent)
			{
				return;
			}

			Quaternion turn = Quaternion.AngleAxis(delta * Multiplier, m_pivot.forward);
			m_target.position = m_pivot.position + turn * (m_target.position - m_pivot.position);
			m_target.rotation = turn * m_target.rotation;
		}
	}
}
