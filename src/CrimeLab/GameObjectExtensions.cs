/*
 * Extension helpers on GameObject that find components by interface, test a layer mask and get or
 * add a component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// The components of the object and its children, active or not, that implement T.
		/// </summary>
		public static IEnumerable<T> GetInterfacesInChildren<T>(this GameObject go) where T : class
		{
			// Interfaces are not Component types, so every MonoBehaviour, inactive ones included,
			// is fetched and then filtered with OfType.
			return go.GetComponentsInChildren<MonoBehaviour>(true).OfType<T>();
		}

		public static T GetInterfaceInChildren<T>(this GameObject go) where T : class
		{
			return go.GetInterfacesInChildren<T>().FirstOrDefault();
		}

		public static bool IsMaskedBy(this GameObject go, LayerMask mask)
		{
			// Layer 3 gives the bit value 8; the shift binds tighter than the &.
			return (mask.value & 1 << go.layer) != 0;
		}

		public static T GetOrAddComponent<T>(this GameObject go) where T : Component
		{
			var component = go.GetComponent<T>();
			return component != null ? component : go.AddComponent<T>();
		}
	}
}
