using UnityEngine;
using Belviro.Core;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// The options' volume slider: it shows the volume kept for the device, and moving it sets the game's volume and keeps it.
	/// </summary>
	public class VolumeSelect : MonoBehaviour
	{
		[SerializeField] private UISlider	m_slider;

		private GameDataStoreManager		m_dataManager;

		public void Setup(GameDataStoreManager dataMan)
		{
			m_dataManager			= dataMan;
			m_slider.value			= dataMan.Volume;
			AudioListener.volume	= m_slider.value;

			m_slider.onChange.Add(new EventDelegate(OnVolumeChanged));
		}

		private void OnVolumeChanged()
		{
			m_dataManager.Volume	= m_slider.value;
			AudioListener.volume	= m_slider.value;
		}
	}
}
