using System.Collections;
using Belviro.Core;
using UnityEngine;

namespace Belviro.Network.Security
{
	/// <summary>
	/// The service that makes the device's id the first time the game runs and keeps it in the player prefs.
	/// </summary>
	public class DeviceIdManager : SingletonBehaviour
	{
		private const string c_deviceIdKey = "DeviceId";

		public static string DeviceId
		{
			get { return PlayerPrefs.GetString(c_deviceIdKey, null); }
		}

		public override IEnumerator CoroutineInitialise()
		{
			if (!PlayerPrefs.HasKey(c_deviceIdKey))
			{
				PlayerPrefs.SetString(c_deviceIdKey, SystemInfo.deviceUniqueIdentifier);
				PlayerPrefs.Save();
			}
			IsReady = true;
			yield break;
		}
	}
}
