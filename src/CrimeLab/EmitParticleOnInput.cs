/*
 * Turns press and release input into particle output. A press starts the particle system, or
 * switches its emission on, unless one of two optional boolean conditions blocks it. A release
 * switches emission off, except in play-on-touch mode.
 */
using UnityEngine;
using Belviro.Core;
using Belviro;

namespace CrimeLab
{
	public class EmitParticleOnInput : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem m_particleSystem;
		[SerializeField]
		private bool m_playOnTouch;
		[SerializeField]
		private BooleanProperty m_notOnConditionThat;
		[SerializeField]
		private BooleanProperty m_OnConditionThat;

		private void OnPress(bool isPressed)
		{
			if(isPressed)
				OnTouch();
			else
				OnRelease();
		}

		private void Emit()
		{
			// In play-on-touch mode, Play is only called while the system is stopped, so repeated
			// presses don't restart a running effect.
			if(m_playOnTouch)
			{
				if(!m_particleSystem.isPlaying)
					m_particleSystem.Play();
			}
			else
				m_particleSystem.enableEmission = true;
		}

		private void OnTouch()
		{
			//if there is a not conditional
			if(m_notOnConditionThat != null && m_notOnConditionThat.Value)
				return;

			if(m_OnConditionThat != null)
			{
				if(m_OnConditionThat.Value)
					Emit();
			}
			else
				Emit();
			
		}
		
		private void OnRelease()
		{
			if(!m_playOnTouch)
				m_particleSystem.enableEmission = false;
		}
	}
}
