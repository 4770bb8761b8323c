/*
 * Logs a fixed message each time a drag gesture reaches OnDrag.
 */
using UnityEngine;

namespace CrimeLab
{
	public class InvDrag : MonoBehaviour
	{
		private void OnDrag(DragGesture gesture)
		{
			Belviro.Logging.Log("DRAGGING");
		}
	}
}
