using System.Collections;
using Belviro.Core;
using UnityEngine;

namespace Belviro.Network.Security
{
	using PlayerPrefs = UnityEngine.PlayerPrefs;

	/// <summary>
	/// The service that makes the device's id the first time the game runs and keeps it in the player prefs.
	/// </summary>
	public class DeviceIdManager : SingletonBehaviour
	{
		private const string c_deviceIdKey = "DeviceId";

		// Kept once known, for the worker threads that send it to the servers.
		private static string s_deviceId;

		public static string DeviceId
		{
			get { return s_deviceId ?? PlayerPrefs.GetString(c_deviceIdKey, null); }
		}

		public override IEnumerator CoroutineInitialise()
		{
			if (!PlayerPrefs.HasKey(c_deviceIdKey))
			{
				PlayerPrefs.SetString(c_deviceIdKey, SystemInfo.deviceUniqueIdentifier);
				PlayerPrefs.Save();
			}
			s_deviceId = PlayerPrefs.GetString(c_deviceIdKey);
			IsReady = true;
			yield break;
		}
	}
}
