/*
 * Draws the pointer's screen position at a set rectangle each GUI pass, optionally adding whether
 * the primary mouse button is held.
 */
using UnityEngine;

namespace Belviro
{
	public class MousePositionTag : MonoBehaviour {
		public Rect m_labelPosition;
		public bool m_printButtonState = false;

		void OnGUI() {
			string label = string.Format("Mouse: {0} {1}", Input.mousePosition.x, Input.mousePosition.y);
			if (m_printButtonState) {
				label += " Button: " + Input.GetMouseButton(0);
			}
			GUI.Label(m_labelPosition, label);
		}
	}
}
