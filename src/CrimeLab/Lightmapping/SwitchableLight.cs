/*
 * Light tied to a Room. Start applies the configured starting state, and each room switch toggles
 * the light and raises Switched. Captures save and load the enabled state under the key state.
 */
using System;
using UnityEngine;

using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab.Lightmapping {
	public class SwitchableLight : MonoBehaviour, IObjectCapture {
		public enum StartingState {
			ON,
			OFF,
		}
		
		[SerializeField]
		Room m_room;
		
		[SerializeField]
		StartingState m_startingState;

		public event Action Switched;

		public Room Room { get { return m_room; } }
		public bool IsOn { get { return light.enabled; } }

		public void Start() {
			SetLightFromStartingState();
			m_room.Switched += Switch;
		}

		public void SetLightFromStartingState() {
			light.enabled = m_startingState == StartingState.ON;
		}
		
		public void Switch() {
			// Flips the current state: a light starting OFF is on after one room switch and off
			// after two.
			light.enabled = !light.enabled;
			if (Switched != null)
				Switched();
		}

		public void OnCaptureLoad(CaptureReader loader, int version) {
			light.enabled = loader.LoadNative<bool>("state");
		}
	
		public int OnCaptureSave(CaptureWriter saver) {
			saver.SaveNative("state", light.enabled);
			return 0;
		}
	}
}
