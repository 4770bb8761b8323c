namespace Belviro.PlayerPrefs.Providers.Data
{
	/// <summary>
	/// The addresses of the cloud-save service's calls on its server.
	/// </summary>
	public class AzureCloudPlayerPrefsRequestBuilder
	{
		public StaticRequestDetails StaticRequestDetails;

		public string UrlForGet()
		{
			return Url("get");
		}

		public string UrlForPut()
		{
			return Url("put");
		}

		private string Url(string action)
		{
			return string.Format("{0}://{1}/api/{2}/savegame/{3}/{4}",
				StaticRequestDetails.Protocol,
				StaticRequestDetails.ServerName,
				StaticRequestDetails.ApiVersion,
				StaticRequestDetails.GameVersion,
				action);
		}
	}
}
