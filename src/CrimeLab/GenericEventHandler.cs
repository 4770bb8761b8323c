using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// NGUI's generic event handler (UICamera.genericEventHandler), which gets a copy of every event: raises onClick for a
	/// click and onDoubleClick for a double click, which the navigation manager turns into moves.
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
