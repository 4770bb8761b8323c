using System;
using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// A named set of string properties kept as an asset, such as the build information the build machine writes (BUILD_DATE, ...).
	/// </summary>
	public class PropertiesMap : ScriptableObject
	{
		[Serializable]
		public class Property
		{
			public string m_key;
			public string m_value;
		}

		[SerializeField]
		private Property[] m_properties;

		/// <summary>
		/// The value of the key, or null when the map has no such key.
		/// </summary>
		public string GetString(string key)
		{
			Property property = Array.Find(m_properties, p => p.m_key == key);
			return property != null ? property.m_value : null;
		}
	}
}
