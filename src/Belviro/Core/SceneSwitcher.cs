using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// Switches the running scene.
	/// </summary>
	public static class SceneSwitcher
	{
		/// <summary>
		/// Starts loading the scene at once; yield the result to wait until it has loaded.
		/// </summary>
		public static AsyncOperation SwitchTo(string sceneName)
		{
			Logging.Log("SceneSwitcher: switching to " + sceneName);
			return Application.LoadLevelAsync(sceneName);
		}
	}
}
