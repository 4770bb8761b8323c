/*
 * Exercises the player preferences manager and its cloud providers by booting a scene of the
 * game's services, usually against a GameServer whose saves are keyed by DeviceIdManager.DeviceId.
 * Boot builds the services and lets each test add providers to the manager's object, and BootReady
 * also waits for the manager to report ready. Restart and FreshInstall point
 * Application.persistentDataPath at a new temporary folder, and Restart carries over only
 * PlayerPrefs.json, so a test can check what survives on disk, in the cloud, or in neither.
 * Dispose empties the static cloud stores between tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Belviro;
using Belviro.Core;
using Belviro.Network;
using Belviro.Network.Analytics;
using Belviro.Network.Security;
using Belviro.PlayerPrefs;
using Belviro.PlayerPrefs.Providers;
using Belviro.PlayerPrefs.Providers.Data;
using Belviro.Social.GameCircle;
using Services;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class PrefsTests : GameTest, IDisposable
	{
		/// <summary>
		/// The clouds forget the player, as on a fresh account.
		/// </summary>
		public new void Dispose()
		{
			// These stores are static and outlive the test object, so each is cleared before the
			// base cleanup; otherwise one test's cloud values could show up in the next.
			SignInServices.Refuse = false;
			P31Prefs.removeAll();
			using (var data = AGSWhispersyncClient.GetGameData())
			{
				foreach (string key in data.GetLatestStringKeys())
				{
					data.GetLatestString(key).Set(null);
				}
			}
			Social.Active = new UnityEngine.SocialPlatforms.Local();
			base.Dispose();
		}

		[Fact]
		public void PreferencesSetThroughTheManagerAreReadBackAndSurviveARestart()
		{
			using var server = new GameServer();
			var prefs = BootReady(AddAzure);

			// Values read back before any Save. Missing or mistyped keys fall back: a missing
			// string is empty, and GetInt on "Name", which holds "Ann", gives 0.
			prefs.SetString("Name", "Ann");
			prefs.SetInt("Score", 42);
			Assert.Equal("Ann", prefs.GetString("Name"));
			Assert.Equal(42, prefs.GetInt("Score"));
			Assert.True(prefs.HasKey("Score"));
			Assert.False(prefs.HasKey("Missing"));
			Assert.Equal(string.Empty, prefs.GetString("Missing"));
			Assert.Equal(0, prefs.GetInt("Name"));
			// Save has to run before Restart, which copies PlayerPrefs.json out of the old data
			// folder; without the file, File.Copy throws.
			prefs.Save();

			Restart();
			prefs = BootReady(AddAzure);
			Assert.Equal("Ann", prefs.GetString("Name"));
			Assert.Equal(42, prefs.GetInt("Score"));

			prefs.DeleteAll();
			Assert.False(prefs.HasKey("Name"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void AzureCloudUploadsChangesAndAFreshInstallGetsThemBackFromItsFileOrInline()
		{
			using var server = new GameServer();
			var prefs = BootReady(AddAzure);
			prefs.SetString("Name", "Ann");
			prefs.SetInt("Score", 42);
			prefs.Save();

			// Uploaded waits for the provider's log of a finished upload. The time check requires
			// at least 30 seconds of game time, which the message calls the settings' interval.
			Assert.True(Until(Uploaded));
			Assert.True(Time.time >= 30f, "uploaded before the settings' interval");
			// The server holds the upload as JSON text keyed by device. Every value is stored as a
			// string, so the int 42 appears as "42".
			CloudData uploaded = JSONSerialiserAlternative.Parse<CloudData>(server[DeviceIdManager.DeviceId]);
			Assert.Equal("Ann", uploaded.DataStore["Name"]);
			Assert.Equal("42", uploaded.DataStore["Score"]);
			Assert.Equal("1.0.0", uploaded.GameVersionUsedForSave);

			// Each pass starts with an empty disk, so the values can only come from the cloud:
			// once delivered as a file and once inline.
			foreach (bool asFile in new[] { true, false })
			{
				FreshInstall();
				server.ServeSavesAsFiles = asFile;
				prefs = BootReady(AddAzure);
				Assert.Equal("Ann", prefs.GetString("Name"));
				Assert.Equal(42, prefs.GetInt("Score"));
			}
			Assert.Empty(Errors);
		}

		[Fact]
		public void AzureCloudKeepsTheNewerOfTheLocalAndCloudSavesButNeverASaveOfANewerGameVersion()
		{
			using var server = new GameServer();
			var prefs = BootReady(AddAzure);
			Slot0().Data.MarkSceneAsCompleted("Local");
			Slot0().Save();

			// This cloud save is an hour older than the local one, so the local "Local" scene is
			// kept; the next one is an hour newer and replaces it.
			server[DeviceIdManager.DeviceId] = CloudSave("Older", DateTime.UtcNow.AddHours(-1), "1.0.0");
			Restart();
			BootReady(AddAzure);
			Assert.Equal(new[] { "Local" }, Slot0().Data.m_completedScenes);

			server[DeviceIdManager.DeviceId] = CloudSave("Newer", DateTime.UtcNow.AddHours(1), "1.0.0");
			Restart();
			BootReady(AddAzure);
			Assert.Equal(new[] { "Newer" }, Slot0().Data.m_completedScenes);
			Assert.Empty(Errors);

			// Version "1.1" is newer than the "1.0.0" the game saves with, so the provider never
			// becomes ready; plain Boot is used because BootReady would fail waiting.
			string fromNewerGame = CloudSave("Future", DateTime.UtcNow.AddHours(2), "1.1");
			server[DeviceIdManager.DeviceId] = fromNewerGame;
			Restart();
			prefs = Boot(AddAzure);
			Assert.True(Until(() => Errors.Count > 0));
			// Five more seconds let any later error show. The exact list then proves a single
			// fatal error, and the server's save is left as it was.
			PlayerLoop.Run(5f);
			Assert.Equal(new[] { "AzureCloudPlayerPrefsProvider: Detected a fatal error: Cloud save game was saved with a newer game version" }, Errors);
			Assert.False(prefs.IsReady);
			Assert.Equal(fromNewerGame, server[DeviceIdManager.DeviceId]);
		}

		[Fact]
		public void AzureCloudNeitherLoadsNorOverwritesASaveWhoseFileCannotBeRead()
		{
			using var server = new GameServer();
			BootReady(AddAzure);
			server.ServeSavesAsFiles = true;
			// An empty save served as a file can't be read, so loading fails, yet the manager
			// still becomes ready with local data.
			server[DeviceIdManager.DeviceId] = string.Empty;
			Restart();
			var prefs = BootReady(AddAzure);
			Assert.Contains("AzureCloudPlayerPrefsProvider: LoadCoroutine: Failed to download", Errors);

			prefs.SetString("Name", "Ann");
			prefs.Save();
			// Forty seconds is past the 30-second interval checked above, so the missing upload is
			// not merely early.
			PlayerLoop.Run(40f);
			Assert.False(Uploaded());
			Assert.Equal(string.Empty, server[DeviceIdManager.DeviceId]);
		}

		[Fact]
		public void AzureCloudCarriesOnLocallyWhileTheServerIsDownAndUploadsOnceItIsBack()
		{
			// No server exists yet, so the first download fails and values are kept locally; the
			// Save made after the server starts is uploaded.
			var prefs = BootReady(AddAzure);
			Assert.Contains("AzureCloudPlayerPrefsProvider: LoadCoroutine: Failed to download", Errors);
			prefs.SetString("Name", "Ann");
			Assert.Equal("Ann", prefs.GetString("Name"));

			using var server = new GameServer();
			prefs.Save();

			Assert.True(Until(Uploaded));
			Assert.Equal("Ann", JSONSerialiserAlternative.Parse<CloudData>(server[DeviceIdManager.DeviceId]).DataStore["Name"]);
		}

		[Fact]
		public void ICloudAndWhispersyncKeepTheValuesAndTheManagerWaitsForBothToSync()
		{
			using (var data = AGSWhispersyncClient.GetGameData())
			{
				data.GetLatestString("Hints").Set("off");
			}
			AmazonWhisperSyncPlayerPrefsProvider whispersync = null;
			var prefs = Boot(manager =>
			{
				whispersync = manager.AddComponent<AmazonWhisperSyncPlayerPrefsProvider>();
				manager.AddComponent<Prime31CloudPlayerPrefs>();
				var gameCircle = new GameObject("GameCircle");
				gameCircle.AddComponent<AmazonGameCircleManager>();
				gameCircle.AddComponent<AmazonGameCircleProvider>();
			});
			// Readiness alone isn't enough; the wait also needs Whispersync's log that its data
			// was already synchronized.
			Assert.True(Until(() => prefs.IsReady && Logged.Contains("AmazonWhisperSyncPlayerPrefsProvider: AGSWhispersyncClient_OnAlreadySynchronizedEvent")));

			Assert.Equal("off", prefs.GetString("Hints"));
			prefs.SetString("Name", "Ann");
			prefs.SetInt("Score", 42);
			Assert.Equal(42, prefs.GetInt("Score"));
			Assert.Equal("Ann", P31Prefs.getString("Name"));
			Assert.Equal(42, P31Prefs.getInt("Score"));

			// After Load, AllProvidersReady turns false at once and becomes true again only once
			// the providers finish.
			prefs.Load();
			Assert.False(prefs.AllProvidersReady());
			Assert.True(Until(prefs.AllProvidersReady));
			Assert.True(whispersync.IsReady);
			// Only errors mentioning PlayerPrefs fail the test; other errors are tolerated.
			Assert.DoesNotContain(Errors, error => error.Contains("PlayerPrefs"));
		}

		/// <summary>
		/// The provider has had the server's answer to its upload.
		/// </summary>
		private bool Uploaded()
		{
			return Logged.Contains("AzureCloudPlayerPrefsProvider: SavePlayerPrefsToAzure: Finished");
		}

		private static void AddAzure(GameObject manager)
		{
			manager.AddComponent<AzureCloudPlayerPrefsProvider>().SetField("m_server", Servers.Impala);
		}

		/// <summary>
		/// The boot scene's services, the preferences manager, whose providers the builder adds, and the game's save slots.
		/// </summary>
		private static PlayerPrefsManager Boot(Action<GameObject> addProviders)
		{
			PlayerPrefsManager prefs = null;
			Load("Boot", () =>
			{
				Add<ApplicationSettingsBehaviour>("ApplicationSettings");
				Add<SetupNetworking>("Networking");
				Add<TelemetryManager>("Telemetry");
				Add<DeviceIdManager>("DeviceId");
				prefs = Add<PlayerPrefsManager>("PlayerPrefs");
				addProviders(prefs.gameObject);
				Add<GameDataStoreManager>("GameDataStore");
			});
			return prefs;
		}

		private static PlayerPrefsManager BootReady(Action<GameObject> addProviders)
		{
			var prefs = Boot(addProviders);
			Assert.True(Until(() => prefs.IsReady));
			return prefs;
		}

		/// <summary>
		/// The game quits and starts again with only what it saved to disk.
		/// </summary>
		private static void Restart()
		{
			PlayerLoop.Reset();
			// The old path is read before FreshInstall replaces persistentDataPath. FreshInstall
			// only names the new folder, so it has to be created before the file can be copied in.
			string saved = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			FreshInstall();
			Directory.CreateDirectory(Application.persistentDataPath);
			File.Copy(saved, Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
		}

		/// <summary>
		/// The game is installed again on the same device: nothing on disk.
		/// </summary>
		private static void FreshInstall()
		{
			PlayerLoop.Reset();
			// Each call names a new folder under Temp/CrimeLab.Tests, made from a GUID in "N"
			// format (32 hex digits, no hyphens), so no earlier file is seen.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CrimeLab.Tests", Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// The first save slot, once the game's save has read the slots from the preferences.
		/// </summary>
		private static GameDataStore Slot0()
		{
			Assert.True(Until(SingletonManager.IsReady<GameDataStoreManager>));
			return SingletonManager.Get<GameDataStoreManager>().Slots[0];
		}

		/// <summary>
		/// A cloud save whose first slot has completed the named scene.
		/// </summary>
		private static string CloudSave(string scene, DateTime lastModified, string gameVersion)
		{
			var slot = new GameData();
			slot.MarkSceneAsCompleted(scene);
			// The slot is serialized to JSON and stored as a string under "GameData.Slot0" in the
			// cloud data, and that cloud data is then serialized again as a whole.
			return JSONSerialiserAlternative.AsString(new CloudData
			{
				DataStore = new Dictionary<string, string> { { "GameData.Slot0", JSONSerialiserAlternative.AsString(slot) } },
				LastModifiedUTC = lastModified,
				GameVersionUsedForSave = gameVersion,
			});
		}
	}
}
