using UnityEngine;

namespace Belviro
{
	public class MousePositionTag : MonoBehaviour {
		public Rect m_labelPosition;
		public bool m_printButtonState = false;

		void OnGUI() {
		}
	}
}
