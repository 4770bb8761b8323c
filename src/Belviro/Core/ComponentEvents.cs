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

		// SKELETON(framework): to be raised from OnEnable (raising is still to write).
		public event Action Enabled;

		// SKELETON(framework): to be raised from OnDisable (raising is still to write).
		public event Action Disabled;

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
