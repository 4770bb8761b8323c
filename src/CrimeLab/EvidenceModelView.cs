using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// On an inspected item's model: a drag on the drag plane turns the model about the axes of the camera it is seen through.
	/// </summary>
	public class EvidenceModelView : MonoBehaviour
	{
		public UIWidget m_dragPlane;
		public Camera m_camera;

		[SerializeField]
		private float m_degreesPerPixel = 0.5f;

		private void Update()
		{
			UICamera.MouseOrTouch touch = UICamera.currentTouch;
			if (m_dragPlane != null && touch != null && touch.dragStarted && touch.dragged == m_dragPlane.gameObject)
			{
				Transform view = m_camera.transform;
				transform.rotation = Quaternion.AngleAxis(-touch.delta.x * m_degreesPerPixel, view.up)
					* Quaternion.AngleAxis(touch.delta.y * m_degreesPerPixel, view.right) * transform.rotation;
			}
		}
	}
}
