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
		public string applicationURL;
		public LinkSettings TwitterSettings;
		public LinkSettings FacebookSettings;

		public class AndroidSettings
		{
			public int androidVersionCode;
			public string AndroidBuildSubtarget;
		}

		/// <summary>
		/// The links the game shares on a social network.
		/// </summary>
		public class LinkSettings
		{
			public string ShortLinkUrl;
		}
	}
}
