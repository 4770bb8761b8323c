using System;

namespace Belviro.PlayerPrefs.Providers.Data
{
	/// <summary>
	/// The body of a call that stores the player's save (SaveData: base64 of the CloudData's JSON) with the cloud-save service.
	/// </summary>
	public class AzurePutSaveGameServiceRequestContent
	{
		public string RequestId;
		public string SessionId;
		public string DeviceId;
		public ProfileFriendlyName ProfileFriendlyName;
		public ProfileType ProfileType;
		public Resolution Resolution;
		public string SysInfo;
		public string FacebookId;
		public string TwitterId;
		public string GooglePlusId;
		public string GameCenterId;
		public string GameCircleId;
		public Guid UserId;
		public string SaveData;
	}
}
