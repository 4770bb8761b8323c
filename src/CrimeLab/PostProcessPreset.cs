// One adjustment of a PostProcessPresetGroup: the setting's name and the offset to blend it to.
using System;

namespace CrimeLab
{
	/// <summary>
	/// Serializable, so Unity can store presets as a serialized field value.
	/// </summary>
	[Serializable]
	public class PostProcessPreset
	{
		public string Name;
		public float Offset;
	}
}
