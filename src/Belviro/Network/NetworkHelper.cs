using UnityEngine;

namespace Belviro.Network
{
	/// <summary>
	/// Facts about the device that the game's servers are told.
	/// </summary>
	public static class NetworkHelper
	{
		public static string GetSysInfo()
		{
			return SystemInfo.deviceModel + "; " + SystemInfo.operatingSystem + "; " + SystemInfo.systemMemorySize + " MB";
		}
	}
}
