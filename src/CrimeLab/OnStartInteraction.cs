/*
 * Fires once after m_delay seconds of summed frame time. Disabling resets it, so re-enabling fires
 * again after a fresh delay.
 */
using UnityEngine;

namespace CrimeLab
{
	public class OnStartInteraction : Interaction
	{
		private float m_timeWaited = 0.0f;
		[SerializeField]
		private float m_delay = 0.1f;
		private bool m_alreadyInteracted = false;

		private void OnDisable()
		{
			m_alreadyInteracted = false;
			m_timeWaited = 0.0f;
		}

		private void Update()
		{
			if (m_alreadyInteracted)
			{
				return;
			}

			// Time.deltaTime is scaled, so a timeScale of 0 stalls the countdown.
			m_timeWaited += Time.deltaTime;

			if (m_timeWaited >= m_delay)
			{
				Fire();
				m_alreadyInteracted = true;
			}
		}
	}
}
