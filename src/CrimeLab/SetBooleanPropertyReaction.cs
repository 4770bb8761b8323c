/*
 * Sets a boolean property to true, to false, or to the inverse of its current value when fired,
 * depending on the chosen mode.
 */
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	public class SetBooleanPropertyReaction : Reaction
	{
		[SerializeField] BooleanProperty m_property;

		public enum Mode
		{
			SET_TRUE,
			SET_FALSE,
			TOGGLE,
		}
		
		[SerializeField] Mode m_mode;
		
		protected override IEnumerator _React()
		{
			// Starts as false, so any unlisted mode value writes false.
			var newValue = false;
			
			switch (m_mode)
			{
				case Mode.SET_TRUE: newValue = true; break;
				case Mode.SET_FALSE: newValue = false; break;
				case Mode.TOGGLE: newValue = !m_property.Value; break;
			}
			m_property.Value = newValue;
			
			yield break;
		}
		
	}
}
