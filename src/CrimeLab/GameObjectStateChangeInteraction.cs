namespace CrimeLab
{
	/// <summary>
	/// This interaction behaviour checks if a gameobject's activeSelf property changes to the target status.
	/// If yes, fires.
	/// </summary>
	public class GameObjectStateChangeInteraction : Interaction
	{
		
		/// <summary>
		/// The GameObject to check the active status for.
		/// </summary>
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_object;

		[UnityEngine.SerializeField]
		private FireOn m_fireOn;
		public enum FireOn
		{
			FIRE_ON_ENABLE,
			FIRE_ON_DISABLE,
			FIRE_ON_TOGGLE,
		}
		
		private bool? m_currentState;
		private bool? m_previousState;
		private FireMethodDel FireCondition;
		
		
		
		private void Start()
		{
			// Seeding with the current state means the state at startup is not treated as a
			// change.
			m_currentState = m_object.activeSelf;
			
			switch (m_fireOn)
			{
				case FireOn.FIRE_ON_DISABLE: FireCondition = FireOnDisable; break;
				case FireOn.FIRE_ON_ENABLE: FireCondition = FireOnEnable; break;
				case FireOn.FIRE_ON_TOGGLE: FireCondition = FireOnToggle; break;
			}
		}
		
		private delegate bool FireMethodDel();
		private bool FireOnDisable()
		{
			return m_currentState == false && m_currentState.HasValue == true;
		}
		
		private bool FireOnEnable()
		{
			return m_currentState == true && m_currentState.HasValue == true;
		}
		
		private bool FireOnToggle()
		{
			var stateChanged = m_currentState != m_previousState;
			var hasValueChanged = (m_currentState.HasValue ^ m_previousState.HasValue);
			
			return stateChanged || hasValueChanged;
		}
		
		/// <summary>
		/// Polls activeSelf every frame. activeSelf is the object's own flag, so deactivating a
		/// parent is not seen as a change.
		/// </summary>
		private void Update()
		{
			
			// If the object state has changed.
			if ((m_object.activeSelf != m_currentState) || (m_currentState == null))
			{
				// The old state is kept before overwriting so FireOnToggle can compare the two.
				m_previousState = m_currentState;
				m_currentState = m_object.activeSelf;
				
				if (FireCondition())
				{
					Fire();					
				}
			}
		}
		
		
	}
}
