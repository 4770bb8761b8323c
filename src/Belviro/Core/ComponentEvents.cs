/*
 * Raises Unity's enable, disable and destroy callbacks as events. Get reuses the component already
 * on the object or adds one, so every listener shares one instance.
 */
using System;
using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// Tells listeners when its GameObject is enabled, disabled or destroyed.
	/// </summary>
	public class ComponentEvents : MonoBehaviour
	{
		public event Action Destroyed;

		public event Action Enabled;
		public event Action Disabled;

		public static ComponentEvents Get(GameObject go)
		{
			var events = go.GetComponent<ComponentEvents>();
			return events != null ? events : go.AddComponent<ComponentEvents>();
		}

		private void OnEnable()
		{
			// An event with no listeners is null, hence the check.
			if (Enabled != null)
			{
				Enabled();
			}
		}

		private void OnDisable()
		{
			if (Disabled != null)
			{
				Disabled();
			}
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
