using System;

using Belviro;

namespace CrimeLab
{	
	/// <summary>
	/// This component enables an interaction to take place when a dial is turned to its maximum value.
	/// </summary>
	[UnityEngine.RequireComponent(typeof(Dial))]
	public class DialInteraction : Interaction
	{
		/// <summary>
		/// The dial is required for setting up the triggers for the interaction.
		/// </summary>
		private Dial m_dial;

		/// <summary>
		/// The threshold, in degrees, before the end of the dial's range at which the interaction takes place.
		/// 
		/// E.g. a threshold of 5.0 degrees will force the interaction to take place once the dial is within
		/// 5.0 degrees of its total range.
		/// </summary>
		[UnityEngine.SerializeField]
		private float m_thresholdDegrees;
		
		[UnityEngine.SerializeField]
		private ScalarProperty m_positionProperty;
		
		[UnityEngine.SerializeField]
		private ScalarProperty m_speedProperty;
		
		[UnityEngine.SerializeField]
		private float m_maxSpeedDegreesPerSecond = 30f;
		
		private float m_dialValueLastUpdate = 0f;		
		
		public void Start()
		{
			m_dial = GetComponent<Dial>();

			if (m_dial == null)
				throw new System.ApplicationException(string.Format("No Dial for DialInteraction on \"{0}\"",
					gameObject.name));

			m_dial.ValueChanged += () =>
			{
				var val = m_dial.Value;
				var range = m_dial.Range;
				var shouldFire = (val >= (range - m_thresholdDegrees));
				
				if (shouldFire)
					Fire();
			};

			// If we have input target, take percentage input
			if (m_positionProperty != null)
			{
				m_dial.ValueChanged += () =>
				{
					var normVal = m_dial.ValueNormalized;
					m_positionProperty.NotifyChanged(normVal);
					
				};
			}
			
			
			
		}

		public void FixedUpdate()
		{
			if (m_speedProperty != null)
			{				
				var currDial = m_dial.Value;
				var distanceMoved = UnityEngine.Mathf.Abs(currDial - m_dialValueLastUpdate);
				var degSpeedActual = distanceMoved / UnityEngine.Time.fixedDeltaTime;
				var val = degSpeedActual/this.m_maxSpeedDegreesPerSecond;
				val = UnityEngine.Mathf.Clamp(val, 0f, 1f);

				m_speedProperty.NotifyChanged(val);
			}

			m_dialValueLastUpdate = m_dial.Value;
		}
		
		
	}
}
