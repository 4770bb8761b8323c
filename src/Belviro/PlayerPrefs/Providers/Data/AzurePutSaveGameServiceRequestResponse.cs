using System;

namespace Belviro.PlayerPrefs.Providers.Data
{
	/// <summary>
	/// The cloud-save service's answer to a put: the request's id back, the player's id, whether it saved, and whether under the
	/// player's id (else under the device's).
	/// </summary>
	public class AzurePutSaveGameServiceRequestResponse
	{
		public string RequestId;
		public Guid UserId;
		public bool HasSaved;
		public bool SavedAsUserId;
	}
}
