/*
 * Boolean property that takes its configured starting value on Awake unless a saved state was
 * already loaded, and saves the whole scene on each change once loaded.
 */
using UnityEngine;

namespace CrimeLab {
	public class BooleanProperty : BooleanPropertyBase {
		
		[SerializeField]
		bool m_startingValue;
		[SerializeField]
		bool m_saveOnChange = true;
		
		public void Awake() {
			if (!HasLoaded) {
				SetValue(m_startingValue, false);
			}
		}
		
		protected override void OnChanged() {
			if (HasLoaded && m_saveOnChange) {
				Belviro.Logging.Log("Saving change in boolean property");
				Belviro.SceneCapture.SceneCapture.SaveScene();
			}
			
			base.OnChanged();
		}
	}
}
