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

		public class AndroidSettings
		{
			public string AndroidBuildSubtarget;
		}
	}
}
