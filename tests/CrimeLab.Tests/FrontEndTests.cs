/*
 * End-to-end tests of the front end, driven the way a player would drive it. StartGame boots
 * through the load-system scene to the front end. Tests then click UI found by object-name paths,
 * read UILabel texts, and check Logged, Errors, the saved slots and the loaded level.
 * PlayerLoop.Reset between phases acts as a restart: saved preferences and the game server in
 * m_services survive it, so later phases see what earlier ones saved. Dispose signs out of the
 * social services and restores the platform and device model that tests change.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Belviro;
using Belviro.Achievements;
using Belviro.Core;
using Belviro.Network.Security;
using Belviro.PlayerPrefs;
using Belviro.PlayerPrefs.Providers;
using Belviro.PlayerPrefs.Providers.Data;
using Belviro.Social.GameCircle;
using Belviro.Social.Twitter;
using CrimeLab.FrontEnd;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Xunit;
using Object = UnityEngine.Object;

namespace CrimeLab.Tests
{
	public class FrontEndTests : GameTest, IDisposable
	{
		/// <summary>
		/// Captured when the test object is built, so Dispose can restore whatever model was in
		/// place before a test changed it.
		/// </summary>
		private readonly string m_deviceModel = SystemInfo.deviceModel;

		/// <summary>
		/// The sign-in services forget the player and answer again, on the usual device.
		/// </summary>
		public new void Dispose()
		{
			TwitterAndroid.logout();
			SignInServices.Refuse = false;
			Social.Active = new Local();
			Application.platform = RuntimePlatform.Android;
			SystemInfo.deviceModel = m_deviceModel;
			// This is null when the test never started the game.
			m_services?.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Created on the first StartGame and kept across restarts within a test, so cloud saves
		/// uploaded before PlayerLoop.Reset are still there afterwards. Indexed by device id, it
		/// gives that device's stored cloud data.
		/// </summary>
		private Services.GameServer m_services;

		/// <summary>
		/// Starts the game as the program does and runs until the front end has started.
		/// </summary>
		private GameDataStoreManager StartGame(Action afterFirstFrame = null)
		{
			m_services ??= new Services.GameServer();
			Scenes.Register();
			Application.LoadLevel(Scenes.LoadSystem);
			PlayerLoop.Step();
			// Runs after exactly one frame of the load-system scene, before the front end exists,
			// so a test can check state from before start-up has finished.
			afterFirstFrame?.Invoke();
			Assert.True(Until(() => Application.loadedLevelName == Scenes.FrontEnd));
			// A tenth of a second more lets the front end's screens start.
			PlayerLoop.Run(0.1f);
			return SingletonManager.Get<GameDataStoreManager>();
		}

		/// <summary>
		/// The active object at the end of that path of names, e.g. "OptionsMenu/Credits".
		/// </summary>
		private static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			foreach (Transform t in Object.FindObjectsOfType<Transform>())
			{
				// The match runs from the leaf upwards, walking the parents while their names
				// equal the path's names from last to first. For example, "OptionsMenu/Credits"
				// matches when a Credits object has an OptionsMenu parent, with i going from 1 to
				// -1. The path need not reach the root, so "Volume(Clone)/Slider" finds a slider
				// nested deeper. The first match is returned, or null, which lets tests assert
				// that something is absent.
				Transform at = t;
				int i = names.Length - 1;
				while (i >= 0 && at != null && at.name == names[i])
				{
					at = at.parent;
					--i;
				}
				if (i < 0)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		private static string Text(string path)
		{
			return Find(path).GetComponent<UILabel>().text;
		}

		private static void Press(string path)
		{
			Click(Find(path));
			// One step lets the click take effect before the caller's next assertion.
			PlayerLoop.Step();
		}

		private string OpenedUrl()
		{
			// Returns the most recently opened URL, taken from the latest log line with that
			// prefix.
			return Logged.Last(line => line.StartsWith("Application.OpenURL: ")).Substring("Application.OpenURL: ".Length);
		}

		[Fact]
		public void TheSlotsShowTheirProgressChoosingOneMakesItCurrentAndDeletingOneEmptiesIt()
		{
			var slots = StartGame();
			slots.Slots[1].Data.m_isNew = false;
			slots.Slots[1].Save();
			// The save time is written straight into preferences as UTC in round-trip format,
			// converted from a local time. The slot view must show that local time again.
			SingletonManager.Get<PlayerPrefsManager>().SetString("GameData.Slot1.Saved", new DateTime(2015, 3, 14, 9, 5, 0, DateTimeKind.Local).ToUniversalTime().ToString("o"));
			slots.Slots[2].Data.m_isNew = false;
			slots.Slots[2].Data.m_isCompleted = true;
			slots.Slots[2].Save();
			// The restart makes the views build from what was saved, not from objects in memory.
			PlayerLoop.Reset();

			slots = StartGame();

			Assert.Equal("Game 1", Text("SaveSlotView for slot 0/Name"));
			Assert.Equal("New game", Text("SaveSlotView for slot 0/Time"));
			Assert.Null(Find("SaveSlotView for slot 0/Delete"));
			Assert.Equal("14 March 2015, 09:05", Text("SaveSlotView for slot 1/Time"));
			Assert.Equal("Game complete", Text("SaveSlotView for slot 2/Time"));

			// Deleting empties the slot on screen and on disk: a fresh store for slot 2 reads it
			// as not completed.
			Press("SaveSlotView for slot 2/Delete");
			Assert.Equal("New game", Text("SaveSlotView for slot 2/Time"));
			Assert.Null(Find("SaveSlotView for slot 2/Delete"));
			Assert.False(new GameDataStore(2).Data.m_isCompleted);

			// Choosing a slot makes it current and replaces the select screen with the level
			// select.
			Press("SaveSlotView for slot 1/Name");
			Assert.Same(slots.Slots[1], slots.CurrentSlot);
			Assert.NotNull(Object.FindObjectOfType<LevelSelectScreen>());
			Assert.Null(Object.FindObjectOfType<SelectGameScreen>());
			Assert.Empty(Errors);
		}

		[Fact]
		public void MenuScreensOpenSubScreensOverThemselvesAndClosingGoesBackAndSavesTheSlot()
		{
			StartGame();
			Press("SaveSlotView for slot 0/Name");

			// Each menu screen replaces the one it was opened from, and Close brings the previous
			// one back.
			Press("LevelSelectScreen(Clone)/Options");
			Assert.Null(Object.FindObjectOfType<LevelSelectScreen>());
			Press("MainOptionsScreen(Clone)/ResetGame");
			Assert.Equal("Reset game", Text("ResetGameScreen(Clone)/Heading"));
			Assert.Null(Object.FindObjectOfType<MainOptionsScreen>());

			Press("ResetGameScreen(Clone)/Close");
			Assert.Null(Find("ResetGameScreen(Clone)"));
			Press("MainOptionsScreen(Clone)/Close");
			Assert.Null(Object.FindObjectOfType<MainOptionsScreen>());
			Assert.False(new GameDataStore(0).Data.m_isNew, "closing saved the chosen slot");
			Press("LevelSelectScreen(Clone)/Close");
			Assert.NotNull(Object.FindObjectOfType<SelectGameScreen>());
			Assert.NotEqual("New game", Text("SaveSlotView for slot 0/Time"));
			Assert.Empty(Errors);
		}
	
		[Fact]
		public void TheLevelSelectListsTheLevelsAndLoadsTheChosenOne()
		{
			// An empty Level2 is registered so that loading it can succeed.
			Application.Scenes["Level2"] = () => { };
			StartGame();
			Press("SaveSlotView for slot 0/Name");

			var levels = Object.FindObjectsOfType<DisplayLevelData>();
			Assert.Equal(new[] { "The Locked Room", "The Last Train" }, levels.Select(level => level.transform.FindChild("Title").GetComponent<UILabel>().text));
			Assert.Equal("A passenger vanishes between two stations.", levels[1].transform.FindChild("Synopsis").GetComponent<UILabel>().text);
			Assert.Equal("Level2Preview", levels[1].transform.FindChild("Preview").GetComponent<UITexture>().mainTexture.name);
			Assert.True(levels[0].transform.position.y > levels[1].transform.position.y, "the grid lays the levels out");

			Click(levels[1].gameObject);

			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level2", 5f));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheVolumeAndLanguageChosenInTheOptionsAreAppliedAndKept()
		{
			StartGame();
			Press("SaveSlotView for slot 2/Name");
			Press("LevelSelectScreen(Clone)/Close");
			var slider = Find("VolumeSpawnPoint/Volume(Clone)/Slider");
			// A press and release 75 pixels right of the slider's screen point is expected to set
			// the volume to 0.75, to three decimals.
			Mouse((Vector2)ScreenPointOf(slider) + new Vector2(75f, 0f), true);
			Mouse((Vector2)ScreenPointOf(slider) + new Vector2(75f, 0f), false);
			Assert.Equal(0.75f, AudioListener.volume, 3);

			// Labels switch language at once, without a restart.
			Press("OptionsMenu/fr");
			Assert.Equal("Choisissez une partie", Text("SelectGameScreen/Heading"));
			Assert.Equal("Partie 1", Text("SaveSlotView for slot 0/Name"));
			Assert.Equal("Crédits", Text("OptionsMenu/Credits"));

			PlayerLoop.Reset();
			// Putting the listener back to full volume means the 0.75 seen after the restart has
			// to come from saved preferences.
			AudioListener.volume = 1f;
			StartGame();

			Assert.Equal(0.75f, Find("Volume(Clone)/Slider").GetComponent<UISlider>().value, 3);
			Assert.Equal(0.75f, AudioListener.volume, 3);
			Assert.Equal("Partie 1", Text("SaveSlotView for slot 0/Name"));
			Press("OptionsMenu/en");
			Assert.Equal("Select a game", Text("SelectGameScreen/Heading"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheOptionsOpenTheCreditsAndTheSupportAndRatingLinksAndTheSocialLogInsThatWorkHere()
		{
			var slots = StartGame();

			// On the default Android device, the options show no level select and neither Game
			// Center nor GameCircle.
			Assert.Null(Find("OptionsMenu/LevelSelect"));
			Assert.Null(Find("Extra/GameCenter"));
			Assert.Null(Find("Extra/GameCircle"));

			Press("OptionsMenu/Credits");
			Assert.Equal("Credits", Text("CreditsScreen(Clone)/Heading"));
			Assert.Null(Object.FindObjectOfType<SelectGameScreen>());
			Press("CreditsScreen(Clone)/Close");
			Assert.NotNull(Object.FindObjectOfType<SelectGameScreen>());

			Press("OptionsMenu/RateThisGame");
			Assert.Equal("market://details?id=com.studio.crimelab", OpenedUrl());
			// Rating from the options reports a Like, with the options menu as the context.
			Assert.Contains("Telemetry: RateUsResult (Result=Like, Context=OptionsMenu)", Logged);

			Press("OptionsMenu/EmailSupport");
			string url = OpenedUrl();
			Assert.StartsWith("mailto:support@studio.example?subject=Crime%20Lab%20support&body=Please%20tell%20us%20what%20happened:%0A%0ASupportTracker%3A", url);
			// The tracker follows the URL-encoded colon as Base64 of UTF-8 text and is compared
			// whole after decoding.
			string tracker = Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(url.IndexOf("%3A") + 3)));
			Assert.Equal("Device: " + DeviceIdManager.DeviceId + ", v1.0.0 (1 ETC), 1, 2015-03-14, 09:05, main, q=5, 1024x768, DM=samsung GT-I9300, Mem=2048", tracker);
			Assert.Empty(Errors);

			// Twitter works on this device (Game Center and GameCircle don't): its button logs in and out.
			Assert.Equal("Log in", Text("Twitter/State"));
			Press("Twitter/Button");
			// Logging in completes on later frames, so the test waits for it, while logging out
			// takes effect within the press.
			Assert.True(PlayerLoop.RunUntil(() => Text("Twitter/State") == "Log out", 5f));
			Assert.True(SingletonManager.Get<RSTwitterManager>().IsLoggedIn);
			Press("Twitter/Button");
			Assert.False(SingletonManager.Get<RSTwitterManager>().IsLoggedIn);
			Assert.Equal("Log in", Text("Twitter/State"));
		}
	
		[Fact]
		public void OnAnAmazonDeviceGameCircleSignsInFromTheOptionsAndWhispersyncHoldsThePreferences()
		{
			// A device model that the game treats as an Amazon device, where GameCircle is
			// offered.
			SystemInfo.deviceModel = "Amazon KFTHWI";
			StartGame();

			// GameCircle is already signed in at start. Logging out is immediate, and logging back
			// in is waited for.
			Assert.Equal("Log out", Text("GameCircle/State"));
			Press("GameCircle/Button");
			Assert.Equal("Log in", Text("GameCircle/State"));
			Press("GameCircle/Button");
			Assert.True(PlayerLoop.RunUntil(() => Text("GameCircle/State") == "Log out", 5f));
			// A preference written through the preferences manager shows up in Whispersync's game
			// data.
			SingletonManager.Get<PlayerPrefsManager>().SetString("Detective", "Ann");
			using (var data = AGSWhispersyncClient.GetGameData())
			{
				Assert.Equal("Ann", data.GetLatestString("Detective").GetValue());
			}

			// GameCircle turns the player down at the next start.
			PlayerLoop.Reset();
			SignInServices.Refuse = true;
			StartGame();
			Assert.Equal("Log in", Text("GameCircle/State"));
		}

		[Fact]
		public void OnAGoogleDeviceAndAnIPhoneGameCircleRemovesItselfAndGameCenterLoadsTheAchievementsAfterSignIn()
		{
			StartGame();
			// On the default Android device, GameCircle's manager, its Whispersync provider and
			// its button are all absent, and no errors are logged.
			Assert.Null(SingletonManager.Get<AmazonGameCircleManager>());
			Assert.Null(Object.FindObjectOfType<AmazonWhisperSyncPlayerPrefsProvider>());
			Assert.Null(Find("Extra/GameCircle"));
			Assert.Empty(Errors);

			PlayerLoop.Reset();
			Application.platform = RuntimePlatform.IPhonePlayer;
			// Progress of 50 percent is reported to the platform before start. The achievement
			// below uses the same id with a group prefix and is expected to reach 50 / 100 = 0.5
			// once signed in.
			var gameCenter = new GameCenterPlatform { ConfiguredAchievements = new[] { "com.crimelab.solved" } };
			gameCenter.ReportProgress("com.crimelab.solved", 50.0, null);
			Social.Active = gameCenter;
			StartGame();
			Assert.Null(SingletonManager.Get<AmazonGameCircleManager>());
			var solved = new Achievement().SetField("m_gameCenterId", "grp.com.crimelab.solved");
			Object.FindObjectOfType<GameCenterAchievementsProvider>().SetField("m_achievements", new[] { solved });

			Press("GameCenter/Button");

			Assert.True(PlayerLoop.RunUntil(() => solved.Progress == 0.5f, 5f));
			Assert.Equal("Log out", Text("GameCenter/State"));
		}

		[Fact]
		public void TwitterIsInitialisedOnlyOnceItsPlugInSaysSo()
		{
			// Checked after the first frame and before the front end starts, while the plug-in has
			// not yet reported that it is ready.
			StartGame(() => Assert.False(SingletonManager.Get<RSTwitterManager>().IsInitialised));

			Assert.True(SingletonManager.Get<RSTwitterManager>().IsInitialised);
			Assert.NotNull(Find("Extra/Twitter"));
		}

		/// <summary>
		/// Level1 as a level of the game: opening something in it is saved with the scene, and finishing it completes it.
		/// </summary>
		private void AddLevel1()
		{
			// This is a scene body, so the fields are reassigned each time Level1 loads, and after
			// a restart they point at the new scene's objects. Opened reacts once, and its firing
			// is what the Save reaction captures.
			Application.Scenes["Level1"] = () =>
			{
				m_open = Add<ManualInteraction>("Open");
				m_opened = Add<PrintToConsoleReaction>("Opened").SetField("m_trigger", m_open).SetField("m_reactOnce", true).SetField("m_text", "opened");
				Add<SaveCaptureReaction>("Save").SetField("m_triggerReaction", m_opened);
				m_finished = Add<ManualInteraction>("Finished");
				m_finished.gameObject.AddComponent<LoadSceneReaction>().SetField("m_trigger", m_finished).SetField("m_completesAchievement", true);
			};
		}

		private ManualInteraction m_open, m_finished;
		private PrintToConsoleReaction m_opened;

		private void EnterLevel1(string slot)
		{
			Press("SaveSlotView for slot " + slot + "/Name");
			Click(Object.FindObjectsOfType<DisplayLevelData>()[0].gameObject);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level1", 5f));
			PlayerLoop.Run(0.1f);
		}

		/// <summary>
		/// The slot as the stand-in game server holds it in the player's cloud save.
		/// </summary>
		private GameData Uploaded(int slot)
		{
			// The cloud data is JSON whose DataStore maps preference keys to each slot's JSON;
			// slot 1, for example, is stored under "GameData.Slot1".
			var cloud = JSONSerialiserAlternative.Parse<CloudData>(m_services[DeviceIdManager.DeviceId]);
			return JSONSerialiserAlternative.Parse<GameData>(cloud.DataStore["GameData.Slot" + slot]);
		}

		[Fact]
		public void APlayedSlotReachesTheCloudSaveAndComesBackWithItsSceneStateAfterAReinstall()
		{
			AddLevel1();
			StartGame();
			EnterLevel1("1");
			m_open.Fire();
			// Half a second lets the reaction fire and its capture be saved before the level ends.
			PlayerLoop.Run(0.5f);
			m_finished.Fire();
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level1Complete", 5f));

			Assert.True(Until(() => Logged.Contains("AzureCloudPlayerPrefsProvider: SavePlayerPrefsToAzure: Finished")));
			Assert.Contains("Level1", Uploaded(1).m_completedScenes);
			Assert.True(Uploaded(1).m_sceneCaptures.ContainsKey("Level1"));

			PlayerLoop.Reset();
			// A new, empty data path removes every local save, as a reinstall would. The device id
			// stays the same, so the slots come back from the cloud: slot 1 played and slot 0
			// still new.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CrimeLab.Tests", Guid.NewGuid().ToString("N"));
			StartGame();
			Assert.NotEqual("New game", Text("SaveSlotView for slot 1/Time"));
			Assert.Equal("New game", Text("SaveSlotView for slot 0/Time"));
			EnterLevel1("1");
			// The restored capture already marks Opened as completed on the freshly loaded Level1
			// object.
			Assert.True(m_opened.isCompleted);
			Assert.Contains("Level1", SingletonManager.Get<GameDataStoreManager>().CurrentSlot.Data.m_completedScenes);
		}

		[Fact]
		public void ResetGameConfirmedMakesThePlayedSlotANewGameAndClosingItWithoutConfirmingKeepsIt()
		{
			AddLevel1();
			StartGame();
			EnterLevel1("0");
			m_open.Fire();
			m_finished.Fire();
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level1Complete", 5f));
			PlayerLoop.Run(0.1f);
			Press("LevelCompleteScreen(Clone)/Quit");
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == Scenes.FrontEnd, 5f));
			PlayerLoop.Run(0.1f);
			Press("SaveSlotView for slot 0/Name");
			Press("LevelSelectScreen(Clone)/Options");

			Press("MainOptionsScreen(Clone)/ResetGame");
			Assert.Equal("Start this game again from the beginning? Its progress will be lost.", Text("ResetGameScreen(Clone)/Text"));
			// Closing without confirming leaves the completed level on disk.
			Press("ResetGameScreen(Clone)/Close");
			Assert.Contains("Level1", new GameDataStore(0).Data.m_completedScenes);
			Press("MainOptionsScreen(Clone)/ResetGame");
			Press("ResetGameScreen(Clone)/Confirm");
			Assert.Null(Find("ResetGameScreen(Clone)"));
			Press("MainOptionsScreen(Clone)/Close");
			Press("LevelSelectScreen(Clone)/Close");
			Assert.Equal("New game", Text("SaveSlotView for slot 0/Time"));

			PlayerLoop.Reset();
			// After a restart the reset slot is still new, with no completed scenes and no
			// captures.
			StartGame();
			Assert.Equal("New game", Text("SaveSlotView for slot 0/Time"));
			Assert.Empty(new GameDataStore(0).Data.m_completedScenes);
			Assert.Empty(new GameDataStore(0).Data.m_sceneCaptures);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AnUploadThatFailsWhileTheServerIsDownGoesThroughOnceItIsBackWithoutANewSave()
		{
			StartGame();
			Press("SaveSlotView for slot 0/Name");
			Press("LevelSelectScreen(Clone)/Close");
			// Choosing and closing saves slot 0. With the server down its upload fails and is
			// logged as an error. Once the server is back, the pending upload goes through without
			// another save.
			m_services.Down = true;

			Assert.True(Until(() => Errors.Contains("AzureCloudPlayerPrefsProvider: PollSaveCoroutine: Failed to save")));
			m_services.Down = false;

			Assert.True(Until(() => Logged.Contains("AzureCloudPlayerPrefsProvider: SavePlayerPrefsToAzure: Finished")));
			Assert.False(Uploaded(0).m_isNew);
		}

		/// <summary>
		/// From the start: a game chosen, the first level played to its end, and its level-complete screen started.
		/// </summary>
		private void CompleteLevel1()
		{
			Application.Scenes["Level1"] = () => { };
			Application.Scenes["Level2"] = () => { };
			StartGame();
			Press("SaveSlotView for slot 0/Name");
			Click(Object.FindObjectsOfType<DisplayLevelData>()[0].gameObject);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level1", 5f));
			// Ends the empty level, which leads to its completion scene.
			GameAreaManager.Exit(null);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level1Complete", 5f));
			PlayerLoop.Run(0.1f);
		}

		[Fact]
		public void TheLevelCompleteScreenShowsTheLevelAndItsButtonsShareOrQuit()
		{
			CompleteLevel1();

			Assert.Equal("Case closed: The Locked Room", Text("LevelCompleteScreen(Clone)/Title"));
			Assert.Equal("The lock was never what it seemed.", Text("LevelCompleteScreen(Clone)/Description"));
			Assert.Equal("Level1CompleteBackground", Find("LevelCompleteScreen(Clone)/Background").GetComponent<UITexture>().mainTexture.name);
			Press("LevelCompleteScreen(Clone)/Twitter");
			Assert.Equal("https://crimelab.example/t", OpenedUrl());
			Press("LevelCompleteScreen(Clone)/Facebook");
			Assert.Equal("https://crimelab.example/p", OpenedUrl());

			Press("LevelCompleteScreen(Clone)/Quit");

			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == Scenes.FrontEnd, 5f));
			Assert.Empty(Errors);
		}

		[Fact]
		public void ContinueAsksForARatingOnceLikingItOpensTheStorePageAndTheGameGoesOnToTheEndCreditsAndBackComplete()
		{
			CompleteLevel1();

			Press("LevelCompleteScreen(Clone)/Continue");
			Assert.Contains("Telemetry: RateUsShown", Logged);
			// The popup holds the game on the completion scene until it is answered. Like opens
			// the store page and lets the game go on to Level2.
			Assert.Equal("Level1Complete", Application.loadedLevelName);
			Press("RatingPopup(Clone)/Like");
			Assert.Equal("market://details?id=com.studio.crimelab", OpenedUrl());
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level2", 5f));

			GameAreaManager.Exit(null);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level2Complete", 5f));
			PlayerLoop.Run(0.1f);
			// The log is cleared so the next check covers only this press: after one answer, the
			// popup is not shown again.
			Logged.Clear();
			Press("LevelCompleteScreen(Clone)/Continue");

			Assert.Null(Find("RatingPopup(Clone)"));
			Assert.DoesNotContain("Telemetry: RateUsShown", Logged);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == Scenes.EndCredits, 5f));
			PlayerLoop.Run(0.1f);
			Assert.Equal("Made by the studio's crime lab team.", Text("Credits/Text"));

			// Escape held for one frame leaves the credits and returns to the front end.
			Input.SetKey(KeyCode.Escape, true);
			PlayerLoop.Step();
			Input.SetKey(KeyCode.Escape, false);

			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == Scenes.FrontEnd, 5f));
			PlayerLoop.Run(0.1f);
			Assert.Equal("Game complete", Text("SaveSlotView for slot 0/Time"));
			Assert.Empty(Errors);
			PlayerLoop.Reset();
			StartGame();
			Assert.Equal("Game complete", Text("SaveSlotView for slot 0/Time"));
			// The completed slot survives a restart and offers its Delete button.
			Assert.NotNull(Find("SaveSlotView for slot 0/Delete"));
		}

		[Fact]
		public void ClosingTheRatingPopupLetsItAskAgainAndDislikingOpensTheSupportMail()
		{
			CompleteLevel1();
			Press("LevelCompleteScreen(Clone)/Continue");
			// Closing the popup does not count as an answer: the game goes on, and the popup asks
			// again after the next level.
			Press("RatingPopup(Clone)/Close");
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level2", 5f));
			GameAreaManager.Exit(null);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level2Complete", 5f));
			PlayerLoop.Run(0.1f);

			Press("LevelCompleteScreen(Clone)/Continue");
			Press("RatingPopup(Clone)/NotLike");

			string url = OpenedUrl();
			Assert.StartsWith("mailto:support@studio.example?subject=Crime%20Lab%20support&body=", url);
			Assert.StartsWith("Device: " + DeviceIdManager.DeviceId + ", v1.0.0", Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(url.IndexOf("%3A") + 3))));
			Assert.Contains("Telemetry: RateUsResult (Result=NotLike, Context=RateUsDialog)", Logged);
			// After this answer, the popup is no longer due.
			Assert.False(RatingPopup.ShouldShowRatingPopup());
		}
	}
}
