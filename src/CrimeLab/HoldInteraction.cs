using UnityEngine;
using Belviro;
using System;

namespace CrimeLab
{
	/// <summary>
	/// Fires after the press has been held for m_time seconds while CanInteract is true. Meanwhile
	/// Value moves linearly from m_start toward m_target.
	/// </summary>
	public class HoldInteraction : InputInteraction
	{
		/// <summary>
		/// A ScalarProperty that adjusts according to how far in to the interaction the player is. When the player
		/// has held down to the target amount, this will be at max.
		/// </summary>
		public ScalarProperty m_scalarProperty;
		
		/// <summary>
		/// Determines if to reset at the target value when not holding down the mouse.
		/// </summary>
		[UnityEngine.SerializeField]
		private bool m_resetOnRelease = true;
		
		/// <summary>
		/// Determines if holding mouse down.
		/// </summary>
		private bool m_pressed;
		
		/// <summary>
		/// Determines if the player has started holding the mouse down.
		/// </summary>
		private bool m_startedInteracting;
		
		/// <summary>
		/// The target or final amount to increase the value to when fully held.
		/// </summary>
		[UnityEngine.SerializeField]
		private float m_target = 1f;
		
		/// <summary>
		/// The amount held this moment.
		/// </summary>
		private float m_timeHeld;
		
		/// <summary>
		/// The amount the value increases at each second.
		/// </summary>
		private float m_increment;
		
		/// <summary>
		/// The value the ScalarProperty is at. Increases gradually when holding the mouse down.
		/// </summary>
		private float m_value;
		
		/// <summary>
		/// The value the ScalarProperty starts at.
		/// </summary>
		[UnityEngine.SerializeField]
		private float m_start;
		
		/// <summary>
		/// The amount of time it takes to hold to the end.
		/// </summary>
		[UnityEngine.SerializeField]
		private float m_time = 1f;
		
		/// <summary>
		/// Reports the currently held value. Listen to this event to alter what appears on screen as they hold down the mouse.
		/// </summary>
		public event Action<float> Interacting;
		
		/// <summary>
		/// When the player has stopped holding down before reaching target value.
		/// </summary>
		public event Action CancelledInteracting;
		
		/// <summary>
		/// When the player starts holding down the mouse.
		/// </summary>
		public event Action StartedInteracting;
		
		/// <summary>
		/// The value the ScalarProperty is at. Increases gradually when holding the mouse down.
		/// </summary>
		public float Value
		{
			get
			{
				return m_value;
			}
			private set
			{
				m_value = value;
			}
		}

		/// <summary>
		/// Sets the start, target, and time values.
		/// </summary>
		/// <param name="targetValues">
		/// In order:
		/// 1) The value the ScalarProperty starts at.
		/// 2) The value the ScalarProperty is at. Increases gradually when holding the mouse down.
		/// 3) The amount of time it takes to hold to the end.
		/// </param>
		public void SetValues(params float[] targetValues)
		{
			// Expects at least three values in the order start, target, time. Fewer than three
			// throws IndexOutOfRangeException.
			m_start = targetValues[0];
			m_target = targetValues[1];
			m_time = targetValues[2];
			SetIncrement();
		}

		/// <summary>
		/// Sets the incrementing amount.
		/// </summary>
		private void SetIncrement()
		{
			// Rate per second that covers start to target in m_time seconds, e.g. start 0, target
			// 1, time 2 gives 0.5 per second. m_time must be nonzero.
			m_increment = (m_target-m_start)/this.m_time;
		}

		/// <summary>
		/// Use this for initialization.
		/// </summary>
		private void Start ()
		{
			SetIncrement();
			Value = m_start;
		}
		
		/// <summary>
		/// Either interacting (holding down) or not.
		/// </summary>
		/// <param name="pressed">Whether they are holding down the mouse or not.</param>
		private void OnPress(bool pressed)
		{
			// Only stores the state; all work happens in Update.
			this.m_pressed = pressed;
		}
		
		/// <summary>
		/// Will increment or decrement the ScalarProperty until the interaction is fired. The ScalarProperty will reset to 
		/// the start value if the user lets go of the mouse.
		/// </summary>
		private void Update ()
		{
			if (this.m_pressed)
			{
				// While disabled the held time is frozen, not reset, until release.
				if (CanInteract == false)
					return;

				// Increment positive towards target

				this.m_timeHeld += Time.deltaTime;

				// Held time resets after firing but Value does not, so an unbroken hold fires
				// again every m_time seconds.
				Value += m_increment*Time.deltaTime;

				// If it's done
				if (this.m_timeHeld >= this.m_time)
				{
					// Fire an interaction
					Fire();

					// Reset the time
					this.m_timeHeld = 0f;
				}
				else
				{
					// just started interacting notification.
					if (!m_startedInteracting)
					{
						// Raised on the first held frame that does not fire, and once per press
						// until a reset on release.
						if (this.StartedInteracting != null)
							this.StartedInteracting();

						m_startedInteracting = true;
					}

					// Interacting notification.
					if(this.Interacting != null)
						this.Interacting(Value);
				}
			}
			else
			{
				
				// With m_resetOnRelease false, release leaves Value and held time as they are, so
				// the next press resumes.
				if (this.m_resetOnRelease)
				{
					// Cancelled only if a hold started and Value had not covered the full
					// start-to-target distance; e.g. start 0, target 1, Value 0.6 cancels.
					if (m_startedInteracting && Mathf.Abs(Value - m_start) < Mathf.Abs(m_target - m_start))
					{
						if (this.CancelledInteracting != null)
							this.CancelledInteracting();
					}

					// Reset the time
					this.m_timeHeld = 0f;

					if (Value != m_start)
						this.m_value = m_start;

					m_startedInteracting = false;

				}
			}
		}
	
	}
}
