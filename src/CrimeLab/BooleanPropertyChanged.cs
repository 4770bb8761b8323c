namespace CrimeLab
{
	/// <summary>
	/// This method sets up a trigger to fire Interacted whenever a target boolean property changes.
	/// </summary>
	public class BooleanPropertyChanged : Interaction
	{
		/// <summary>
		/// The property target on which an interaction is contingent. 
		/// </summary>
		[UnityEngine.SerializeField]
		private BooleanPropertyBase m_property;

		/// <summary>
		/// How is the property changed.
		/// </summary>
		[UnityEngine.SerializeField]
		private When m_when = When.FIRE_ON_TOGGLE;

		private System.Action m_changed;
		
		public enum When
		{
			FIRE_ON_TRUE,		// If the property is set to true.
			FIRE_ON_FALSE,		// If the property is set to false.
			FIRE_ON_TOGGLE		// If the property changes to either state.
		}

		private void Start()
		{
			// The handler is kept in a field so OnDestroy can remove this same delegate instance
			// from Changed.
			m_changed = () =>
			{
				
				var val = m_property.Value;
				// FIRE_ON_TOGGLE fires on every Changed notification whatever the new value; the
				// other two fire only when the new value matches.
				var shouldFire = (val && m_when == When.FIRE_ON_TRUE) || (!val && m_when == When.FIRE_ON_FALSE)
					|| m_when == When.FIRE_ON_TOGGLE;
				
				Belviro.Logging.Log(string.Format("BooleanPropertyChanged on " + name));
				Belviro.Logging.Log(string.Format("Property={0}, m_when={1}, shouldFire={2}", val, m_when.ToString()
					, shouldFire));
				
				if (shouldFire)
					Fire();
			};
			m_property.Changed += m_changed;
		}

		private void OnDestroy()
		{
			if (m_property != null)
				m_property.Changed -= m_changed;
		}
	}
}
