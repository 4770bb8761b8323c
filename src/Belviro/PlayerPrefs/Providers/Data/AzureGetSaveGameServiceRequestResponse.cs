using System;

namespace Belviro.PlayerPrefs.Providers.Data
{
	/// <summary>
	/// The cloud-save service's answer to a get: the request's id back, the player's id, and the save, either inline (Data:
	/// base64 of the CloudData's JSON) or as the address of a file to download (FileUrl, also as base64); neither if there is none.
	/// </summary>
	public class AzureGetSaveGameServiceRequestResponse
	{
		public string RequestId;
		public Guid UserId;
		public string Data;
		public string FileUrl;
		public string FileUrlBase64;
	}
}
