using System;
using System.Linq;

using Belviro;

using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// This class provides methods to trigger a response from an interaction behaviour with respect to the opening or closing of a 
	/// door.
	/// </summary>
	public class DoorInteraction : Interaction
	{
		/// <summary>
		/// The target door for this interaction.
		/// </summary>
		[SerializeField]
		private Door m_door;
	
		private enum Mode
		{
			OpenStarted,	// When openning starts.
			OpenCompleted,	// When opening completes.
			CloseStarted,
			CloseCompleted
		}

		/// <summary>
		/// Which state should trigger the interaction.
		/// </summary>
		[SerializeField]
		private Mode m_mode;

		private System.Action m_callback;
	
		public void Start() 
		{
			// Fails at startup with the object's name rather than on the first door event.
			if (m_door == null)
				throw new System.ApplicationException(string.Format("Door not set on DoorInteraction \"{0}\""
					, gameObject.name));
			
			m_callback = () => 
			{
				Fire();
			};

			// The event is chosen once here, so changing m_mode after Start has no effect.
			if (m_mode == Mode.OpenStarted)
				m_door.OpenStarted += m_callback;
			else if (m_mode == Mode.OpenCompleted)
				m_door.OpenCompleted += m_callback;
		}

		private void OnDestroy()
		{
			if (m_door != null)
			{
				// Removing from both events is harmless for the one never subscribed, so the mode
				// need not be rechecked.
				m_door.OpenStarted -= m_callback;
				m_door.OpenCompleted -= m_callback;
			}
		}
	}
}
