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
			return go.GetComponentsInChildren<MonoBehaviour>(true).OfType<T>();
		}

		public static T GetInterfaceInChildren<T>(this GameObject go) where T : class
		{
			return go.GetInterfacesInChildren<T>().FirstOrDefault();
		}

		// SKELETON(framework): true if the object's layer is in the mask ((mask & 1 << layer) != 0).
		public static bool IsMaskedBy(this GameObject go, LayerMask mask)
		{
			throw new System.NotImplementedException("skeleton");
		}

		// SKELETON(framework): the object's component of type T, added first if it has none.
		public static T GetOrAddComponent<T>(this GameObject go) where T : Component
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
