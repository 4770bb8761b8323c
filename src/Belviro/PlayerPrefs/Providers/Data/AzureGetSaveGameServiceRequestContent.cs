namespace Belviro.PlayerPrefs.Providers.Data
{
	/// <summary>
	/// The body of a call that asks the cloud-save service for the player's save.
	/// </summary>
	public class AzureGetSaveGameServiceRequestContent
	{
		public string RequestId;
		public string SessionId;
		public string DeviceId;
		public ProfileFriendlyName ProfileFriendlyName;
		public ProfileType ProfileType;
		public Resolution Resolution;
		public string SysInfo;
		public string DevicePlatform;
		public string FacebookId;
		public string TwitterId;
		public string GooglePlusId;
		public string GameCenterId;
		public string GameCircleId;
	}
}
