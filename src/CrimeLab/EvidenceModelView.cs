// SKELETON(inspector): on an inspected item's model: turns the model as the player drags on the drag plane, seen through the given camera.
using UnityEngine;

namespace CrimeLab
{
	public class EvidenceModelView : MonoBehaviour
	{
		public UIWidget m_dragPlane;
		public Camera m_camera;
	}
}
