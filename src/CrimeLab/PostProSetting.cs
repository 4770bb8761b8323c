using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A named post-process value with a default and a range: the manager resets it to Default each frame and directors Modify it.
	/// </summary>
	[Serializable]
	public class PostProSetting
	{
		[SerializeField]
		private string m_name;

		[SerializeField]
		private float m_default;

		[SerializeField]
		private float m_min;

		[SerializeField]
		private float m_max;

		private float m_value;

		public PostProSetting(string name, float defaultValue, float min, float max)
		{
			m_name = name;
			m_default = defaultValue;
			m_min = min;
			m_max = max;
			m_value = defaultValue;
		}

		public string Name
		{
			get { return m_name; }
		}

		public float Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public float Default
		{
			get { return m_default; }
		}

		/// <summary>
		/// Sets Value to v clamped to the setting's range.
		/// </summary>
		public void Modify(float v)
		{
			m_value = Mathf.Clamp(v, m_min, m_max);
		}
	}
}
