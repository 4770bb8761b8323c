// SKELETON(postprocess): a named post-process value with a default and a range; the manager resets it to Default each frame and directors Modify it (clamped to min..max).
using System;

namespace CrimeLab
{
	[Serializable]
	public class PostProSetting
	{
		public PostProSetting(string name, float defaultValue, float min, float max)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public string Name
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public float Value
		{
			get { throw new System.NotImplementedException("skeleton"); }
			set { throw new System.NotImplementedException("skeleton"); }
		}

		public float Default
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		/// <summary>
		/// Sets Value to v clamped to the setting's range.
		/// </summary>
		public void Modify(float v)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
