using System;
using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// Tells listeners when its GameObject is destroyed.
	/// </summary>
	public class ComponentEvents : MonoBehaviour
	{
		public event Action Destroyed;

		public static ComponentEvents Get(GameObject go)
		{
			var events = go.GetComponent<ComponentEvents>();
			return events != null ? events : go.AddComponent<ComponentEvents>();
		}

		private void OnDestroy()
		{
			if (Destroyed != null)
			{
				Destroyed();
			}
		}
	}
}
