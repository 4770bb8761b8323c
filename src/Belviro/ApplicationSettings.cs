using Belviro.Network;

namespace Belviro
{
	/// <summary>
	/// The build's settings, shipped beside the game in ApplicationSettings.json.
	/// </summary>
	public class ApplicationSettings
	{
		public string bundleVersion;
		public ProfileFriendlyName friendlyProfileName;
		public ProfileType profileType;
		public Resolution resolution;
		public AndroidSettings Android;
		public float splashMinimumWaitTimeInSeconds;
		public string productName;
		public string applicationURL;
		public LinkSettings TwitterSettings;
		public LinkSettings FacebookSettings;
		public bool useTwitterFriends;
		public float socialLoginWaitTimeInSeconds;
		public float socialRequestsWaitTimeoutInSeconds;
		public int googlePlusSharePostRecipientCount;
		public int googlePlusPageLimit;
		public int googlePlusPagingSize;
		public string googlePlusSortingAlgorithm;
		public bool googlePlusPermitWebPicasaFallback;
		public ServerSettings[] servers;
		public float saveWaitIntervalBetweenSyncInSeconds;
		public bool isCloudSaveEnabled;

		/// <summary>
		/// The addresses a post on a social network links to.
		/// </summary>
		public class LinkSettings
		{
			public string LinkUrl;
			public string ShortLinkUrl;
		}

		/// <summary>
		/// Where one of the game's servers is.
		/// </summary>
		public class ServerSettings
		{
			public Servers server;
			public Protocol protocol;
			public string serverName;
			public string apiVersion;
		}

		public class AndroidSettings
		{
			public int androidVersionCode;
			public string AndroidBuildSubtarget;
		}
	}
}
