using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// NGUI's generic event handler (UICamera.genericEventHandler), which gets a copy of every event: a click dismisses the
	/// toasts and monologues on screen and raises onClick, a double click onDoubleClick; the navigation manager turns them into moves.
	/// </summary>
	public class GenericEventHandler : MonoBehaviour
	{
		public static event Action onClick;

		public static event Action onDoubleClick;

		void Awake()
		{
			UICamera.genericEventHandler = gameObject;
		}

		void OnClick()
		{
			Investigation.Events.DismissToastsAndMonologues.Raise();
			if (onClick != null)
				onClick();
		}

		void OnDoubleClick()
		{
			if (onDoubleClick != null)
				onDoubleClick();
		}
	}
}
