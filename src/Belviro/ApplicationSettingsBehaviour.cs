/*
 * Reads ApplicationSettings.json from the application's base directory when initialised, parses it
 * into ApplicationSettings, logs the profile name and version, and then marks itself ready. The
 * properties forward single values to the setting interfaces it implements.
 */
using System;
using System.Collections;
using System.IO;
using Belviro.Core;
using Belviro.Data;
using Belviro.PlayerPrefs;
using Belviro.Social;

namespace Belviro
{
	/// <summary>
	/// The service that reads the build's settings file and hands out its values.
	/// </summary>
	public class ApplicationSettingsBehaviour : SingletonBehaviour, ISettingData, ISocialSettingData, IPlayerPrefsSettingData
	{
		private const string c_settingsFile = "ApplicationSettings.json";

		public ApplicationSettings ApplicationSettings { get; private set; }

		/// <summary>
		/// Every property reads through ApplicationSettings, which stays null until
		/// CoroutineInitialise has run, so any getter called before then throws.
		/// </summary>
		public float SplashMinimumWaitTimeInSeconds
		{
			get { return ApplicationSettings.splashMinimumWaitTimeInSeconds; }
		}

		public bool UseTwitterFriends { get { return ApplicationSettings.useTwitterFriends; } }
		public float SocialLoginWaitTimeInSeconds { get { return ApplicationSettings.socialLoginWaitTimeInSeconds; } }
		public float SocialRequestsWaitTimeoutInSeconds { get { return ApplicationSettings.socialRequestsWaitTimeoutInSeconds; } }
		public int GooglePlus_SharePostRecipientCount { get { return ApplicationSettings.googlePlusSharePostRecipientCount; } }
		public int GooglePlus_PageLimit { get { return ApplicationSettings.googlePlusPageLimit; } }
		public int GooglePlus_PagingSize { get { return ApplicationSettings.googlePlusPagingSize; } }
		public string GooglePlus_SortingAlgorithm { get { return ApplicationSettings.googlePlusSortingAlgorithm; } }
		public bool GooglePlus_PermitWebPicasaFallback { get { return ApplicationSettings.googlePlusPermitWebPicasaFallback; } }
		public float SaveWaitIntervalBetweenSyncInSeconds { get { return ApplicationSettings.saveWaitIntervalBetweenSyncInSeconds; } }
		public bool IsCloudSaveEnabled { get { return ApplicationSettings.isCloudSaveEnabled; } }

		public override IEnumerator CoroutineInitialise()
		{
			// The file is read whole in one step; if it is absent, ReadAllText throws before
			// IsReady is set.
			string path = Path.Combine(AppContext.BaseDirectory, c_settingsFile);
			ApplicationSettings = JSONSerialiserAlternative.Parse<ApplicationSettings>(File.ReadAllText(path));
			Logging.Log("ApplicationSettingsBehaviour: " + ApplicationSettings.friendlyProfileName + " v" + ApplicationSettings.bundleVersion);
			IsReady = true;
			yield break;
		}
	}
}
