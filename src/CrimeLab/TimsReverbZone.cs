using UnityEngine;

namespace CrimeLab
{
public class TimsReverbZone : MonoBehaviour {
	
	// reverbFilter is used to store the attributes of the filter
	[SerializeField] AudioReverbFilter m_reverbFilter;
	
	// The Main camera has a reverb filter which will have its attributes changed by zones
	AudioReverbFilter m_mainCameraFilter;
	AudioReverbPreset m_previousPreset;

	// Use this for initialization
	void Start () {
		// Get the audio filter component on the main camera
		m_mainCameraFilter = GameSpecificGlobals.GameGlobals.m_cameraManager.GetComponentInChildren<AudioReverbFilter> ();
	}

	// OnTriggerEnter will be called when an object enters the trigger collider attached to the same gameobject.
	void OnTriggerEnter (Collider collider) {

		// If the associated audio listener is in the zone
		if (collider.tag == "MainCameraAudio") {
			// Store the previous preset and set to this zone's preset
			m_previousPreset = m_mainCameraFilter.reverbPreset;
			m_mainCameraFilter.reverbPreset = m_reverbFilter.reverbPreset;

			// If we are using the user preset, copy this zone's properties
			if (m_reverbFilter.reverbPreset == AudioReverbPreset.User) {
				SetUserSettings();
			}
		}
	}
	
	// OnTriggerExit will be called when an object exits the trigger collider attached to the same gameobject.
	void OnTriggerExit(Collider collider) {

		// If the associated audio listener is in the zone
		if (collider.tag == "MainCameraAudio") {
		
			// Re-set its previous values
			m_mainCameraFilter.reverbPreset = m_previousPreset;

		}
	}
	
	// Function to copy the Zone's HF room value for the User preset
	void SetUserSettings() {
		
		m_mainCameraFilter.roomHF = m_reverbFilter.roomHF;

	}

}
}
