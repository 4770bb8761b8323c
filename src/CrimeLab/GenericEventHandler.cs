// SKELETON(camera): NGUI's fall-through event handler (UICamera.genericEventHandler): raises onClick for a click and onDoubleClick for a double click on nothing in particular, which the navigation manager turns into moves.
using System;
using UnityEngine;

namespace CrimeLab
{
	public class GenericEventHandler : MonoBehaviour
	{
		public static event Action onClick;

		public static event Action onDoubleClick;
	}
}
