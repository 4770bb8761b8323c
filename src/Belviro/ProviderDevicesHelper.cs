using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// Tells which Android device family the game runs on (None off Android).
	/// </summary>
	public static class ProviderDevicesHelper
	{
		public static ProviderDevices GetDevice()
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				return ProviderDevices.None;
			}
			return SystemInfo.deviceModel.StartsWith("Amazon") ? ProviderDevices.Amazon : ProviderDevices.Google;
		}
	}
}
