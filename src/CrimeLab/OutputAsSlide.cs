using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Slides its target along the slide axis's x by the Movable's moves times the multiplier.
	/// </summary>
	public class OutputAsSlide : LinearOutput
	{
		[SerializeField]
		private Transform m_target;
		[SerializeField]
		private Transform m_slideAxis;

		protected override void DoOutput(Movable m, float delta)
		{
			if (m_reliesOn != null && !m_reliedInputSent)
			{
				return;
			}

			m_target.position += m_slideAxis.right * (delta * Multiplier);
		}
	}
}
