/*
 * Maps a scalar property's value to the emission rate of m_particles.
 */
using UnityEngine;
using Belviro.Core;
using Belviro;

namespace CrimeLab
{
	public class ParticleEmissionPropertyListener : ScalarPropertyListener
	{
		[SerializeField]
		private ParticleSystem m_particles;

		[SerializeField]
		private float m_maxEmissionRate = 1.0f;

		[SerializeField]
		private float m_OutputMultiplier = 1.0f;

		[SerializeField]
		private float m_dontEmitBeforeRateIs = 1.0f;

		#region implemented abstract members of ScalarPropertyListener

		public override void OnPropertyChanged(float value)
		{
			// A scaled value at or below m_dontEmitBeforeRateIs gives 0, and the result is clamped
			// to 0..m_maxEmissionRate. With value 0.5, threshold 1 and max 3, multiplier 4 gives
			// 2, while multiplier 8 gives 4, which is clamped to 3.
			m_particles.emissionRate = (value * m_OutputMultiplier > m_dontEmitBeforeRateIs) ? value * m_OutputMultiplier : 0.0f;
			m_particles.emissionRate = Mathf.Clamp(m_particles.emissionRate, 0, m_maxEmissionRate);
		}

		#endregion
	}
}
