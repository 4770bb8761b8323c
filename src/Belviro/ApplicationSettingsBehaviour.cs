using System;
using System.Collections;
using System.IO;
using Belviro.Core;
using Belviro.Data;

namespace Belviro
{
	/// <summary>
	/// The service that reads the build's settings file and hands out its values.
	/// </summary>
	public class ApplicationSettingsBehaviour : SingletonBehaviour, ISettingData
	{
		private const string c_settingsFile = "ApplicationSettings.json";

		public ApplicationSettings ApplicationSettings { get; private set; }

		public float SplashMinimumWaitTimeInSeconds
		{
			get { return ApplicationSettings.splashMinimumWaitTimeInSeconds; }
		}

		public override IEnumerator CoroutineInitialise()
		{
			string path = Path.Combine(AppContext.BaseDirectory, c_settingsFile);
			ApplicationSettings = JSONSerialiserAlternative.Parse<ApplicationSettings>(File.ReadAllText(path));
			Logging.Log("ApplicationSettingsBehaviour: " + ApplicationSettings.friendlyProfileName + " v" + ApplicationSettings.bundleVersion);
			IsReady = true;
			yield break;
		}
	}
}
