using System;
using System.Collections.Generic;

namespace Belviro.PlayerPrefs.Providers.Data
{
	/// <summary>
	/// The preferences as kept in the cloud save: the values, when they last changed, and the game version that saved them.
	/// </summary>
	public class CloudData
	{
		public Dictionary<string, string> DataStore;
		public DateTime LastModifiedUTC;
		public string GameVersionUsedForSave;
	}
}
