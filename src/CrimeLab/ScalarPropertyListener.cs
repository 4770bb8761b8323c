using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Follows a scalar property: each change it reports is handed to OnPropertyChanged.
	/// </summary>
	public abstract class ScalarPropertyListener : MonoBehaviour
	{
		[SerializeField]
		private ScalarProperty m_property;

		private void Start()
		{
			// The subscription is made in Start, so m_property must be assigned before this runs.
			m_property.PropertyChanged += OnPropertyChanged;
		}

		private void OnDestroy()
		{
			// Unsubscribing here leaves the property holding no handler of a destroyed listener.
			if (m_property != null)
				m_property.PropertyChanged -= OnPropertyChanged;
		}

		public abstract void OnPropertyChanged(float value);
	}
}
