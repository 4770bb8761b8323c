using UnityEngine;
using Belviro.Core;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// The options' volume slider: it shows the volume kept in the current save slot, and moving it sets the game's volume and keeps it.
	/// </summary>
	public class VolumeSelect : MonoBehaviour
	{
		[SerializeField] private UISlider	m_slider;

		private GameDataStoreManager		m_dataManager;

		public void Setup(GameDataStoreManager dataMan)
		{
			m_dataManager			= dataMan;
			m_slider.value			= dataMan.CurrentSlot.Data.m_volume;
			AudioListener.volume	= m_slider.value;

			m_slider.onChange.Add(new EventDelegate(OnVolumeChanged));
		}

		private void OnVolumeChanged()
		{
			GameDataStore slot		= m_dataManager.CurrentSlot;
			slot.Data.m_volume		= m_slider.value;
			AudioListener.volume	= m_slider.value;
			slot.Save();
		}
	}
}
