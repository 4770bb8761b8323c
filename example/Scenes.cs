/*
 * Builds in code the objects each scene would load with. Register links the game areas into one
 * loop and stores a builder per scene name in Application.Scenes, so a scene's objects are made
 * only when that scene loads. The areas and build properties made in Register are captured by
 * those builders and reused on every load. Each Build method makes GameObjects, adds components
 * and fills their serialized fields by name with chained SetField calls, using the helpers at the
 * end for positioned UI pieces. Screens opened from menus are built under an inactive holder and
 * reach the screen that opens them through its fields.
 */
using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network;
using Belviro.Network.Analytics;
using Belviro.Network.Security;
using Belviro.PlayerPrefs;
using Belviro.PlayerPrefs.Providers;
using Belviro.Social.Facebook;
using Belviro.Social.Facebook.Providers;
using Belviro.Social.GameCenter;
using Belviro.Social.GameCircle;
using Belviro.Social.GooglePlay;
using Belviro.Social.Requests;
using Belviro.Social.Twitter;
using Belviro.Social.Twitter.Providers;
using CrimeLab;
using CrimeLab.Frontend;
using CrimeLab.FrontEnd;
using CrimeLab.i18n;
using CrimeLab.LevelComplete;
using UnityEngine;

/// <summary>
/// The build's scenes, as the Unity project's scene files would hold them: which objects, which components, which serialized values.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Program loads LoadSystem first and stops its frame loop once FrontEnd is loaded; the same
	/// strings key the scene table and name the areas.
	/// </summary>
	public const string LoadSystem = "LoadSystem";
	public const string FrontEnd = "FrontEnd";
	public const string EndCredits = "EndCredits";

	/// <summary>
	/// Fills the player's scene table. The areas run: boot, front end, then each level (its scene comes with the level) and its
	/// level-complete scene, then the end credits and back to the front end.
	/// </summary>
	public static void Register()
	{
		// The front end is made before anything that follows it because the chain loops back to
		// it: the end credits point at it, and its own NextArea is set below once Level1 exists.
		var frontEnd = new GameArea { name = FrontEnd, Name = FrontEnd };
		var endCredits = new GameArea { name = EndCredits, Name = EndCredits, NextArea = frontEnd };
		var level2Complete = new GameArea { name = "Level2Complete", Name = "Level2Complete", NextArea = endCredits };
		var level2 = Level("Level2", level2Complete);
		var level1Complete = new GameArea { name = "Level1Complete", Name = "Level1Complete", NextArea = level2 };
		var level1 = Level("Level1", level1Complete);
		frontEnd.NextArea = level1;
		var loadSystem = new GameArea { name = LoadSystem, Name = LoadSystem, NextArea = frontEnd };
		// Made once, and handed both to the front end's options menu and to each level-complete
		// rating popup as m_buildInformation.
		var build = new PropertiesMap().SetField("m_properties", new[]
		{
			new PropertiesMap.Property { m_key = "BUILD_CHANGELIST", m_value = "1" },
			new PropertiesMap.Property { m_key = "BUILD_DATE", m_value = "2015-03-14" },
			new PropertiesMap.Property { m_key = "BUILD_TIME", m_value = "09:05" },
			new PropertiesMap.Property { m_key = "BUILD_BRANCH", m_value = "main" },
		});

		// Each entry is a lambda, so a scene's objects are built again every time it loads. The
		// boot scene gets all seven areas in chain order for the area manager; the front end gets
		// only the two level areas for its level list.
		Application.Scenes[LoadSystem] = () => BuildLoadSystem(new[] { loadSystem, frontEnd, level1, level1Complete, level2, level2Complete, endCredits });
		Application.Scenes[FrontEnd] = () => BuildFrontEnd(new[] { level1, level2 }, build);
		// Both level-complete scenes take the front-end area as the quit target; the level name
		// only picks their text keys and background name.
		Application.Scenes[level1Complete.Name] = () => BuildLevelComplete("Level1", frontEnd, build);
		Application.Scenes[level2Complete.Name] = () => BuildLevelComplete("Level2", frontEnd, build);
		Application.Scenes[EndCredits] = BuildEndCredits;
	}

	/// <summary>
	/// For "Level1" this gives the keys "Level1_Title" and "Level1_Synopsis" and a 256×128 preview
	/// texture named "Level1Preview".
	/// </summary>
	private static GameLevelArea Level(string name, GameArea next)
	{
		return new GameLevelArea
		{
			name = name, Name = name, NextArea = next, m_levelTitle = name + "_Title", m_levelSynopsis = name + "_Synopsis",
			m_levelPreview = new Texture2D(256, 128) { name = name + "Preview" },
		};
	}

	/// <summary>
	/// The boot scene: the services, and the splash that waits for them and then leaves for the next area.
	/// </summary>
	private static void BuildLoadSystem(GameArea[] areas)
	{
		new GameObject("ApplicationSettings").AddComponent<ApplicationSettingsBehaviour>();
		new GameObject("GameDataStore").AddComponent<GameDataStoreManager>();
		new GameObject("GameAreaManager").AddComponent<GameAreaManager>().SetField("m_gameAreas", areas);
		new GameObject("QualityManager").AddComponent<QualityManager>();
		new GameObject("Localisation").AddComponent<LocalisationBehaviour>();
		new GameObject("ResolutionManager").AddComponent<ResolutionManager>();
		new GameObject("Telemetry").AddComponent<TelemetryManager>();
		new GameObject("DeviceId").AddComponent<DeviceIdManager>();
		new GameObject("Networking").AddComponent<SetupNetworking>();
		// Each network's manager is paired with one provider limited to one platform: Android for
		// all of them except Game Center, which is limited to iPhone.
		AddSocialManager<RSFacebookManager, P31FacebookProvider>("Facebook", RuntimePlatform.Android);
		AddSocialManager<RSTwitterManager, P31TwitterProvider>("Twitter", RuntimePlatform.Android);
		AddSocialManager<GooglePlayManager, GoogleNativeProvider>("GooglePlay", RuntimePlatform.Android);
		var gameCenter = AddSocialManager<GameCenterManager, UnityGameCenterProvider>("GameCenter", RuntimePlatform.IPhonePlayer);
		// Game Center achievements sit on a child, so only that child is tagged to go off iPhone;
		// the device passed is ProviderDevices.None.
		KeepOnlyOn(Child(gameCenter.transform, "Achievements", 0f, 0f), RuntimePlatform.IPhonePlayer, ProviderDevices.None)
			.AddComponent<GameCenterAchievementsProvider>();
		var gameCircle = AddSocialManager<AmazonGameCircleManager, AmazonGameCircleProvider>("GameCircle", RuntimePlatform.Android);
		// Unlike Game Center, the whole GameCircle object, manager and provider included, is
		// tagged for Android with ProviderDevices.Amazon, and its achievements provider is added
		// beside them.
		gameCircle.GetComponent<AmazonGameCircleProvider>().SetField("m_device", ProviderDevices.Amazon);
		KeepOnlyOn(gameCircle, RuntimePlatform.Android, ProviderDevices.Amazon).AddComponent<GameCircleAchievementsProvider>();
		var prefs = new GameObject("PlayerPrefs");
		prefs.AddComponent<PlayerPrefsManager>();
		prefs.AddComponent<AzureCloudPlayerPrefsProvider>().SetField("m_server", Servers.Impala);
		prefs.AddComponent<Prime31CloudPlayerPrefs>().SetField("m_platforms", new[] { RuntimePlatform.IPhonePlayer });
		// This provider sits on a child so that tagging it for Android with ProviderDevices.Amazon
		// leaves the preferences manager and the other providers on the parent in place.
		KeepOnlyOn(Child(prefs.transform, "Whispersync", 0f, 0f), RuntimePlatform.Android, ProviderDevices.Amazon)
			.AddComponent<AmazonWhisperSyncPlayerPrefsProvider>().SetField("m_platforms", new[] { RuntimePlatform.Android }).SetField("m_device", ProviderDevices.Amazon);
		new GameObject("ServerRequests").AddComponent<ServerRequestManager>().SetField("m_server", Servers.Kepler);
		new GameObject("DebugAssetProfiler").AddComponent<DebugAssetProfiler>();
		new GameObject("DebugRenderColliderManager").AddComponent<DebugRenderColliderManager>();
		var fabric = new GameObject("Fabric");
		fabric.AddComponent<Fabric.FabricManager>();
		fabric.AddComponent<Fabric.EventManager>();
		fabric.AddComponent<FabricPrefabUnloader>();
		var gestures = new GameObject("Gestures");
		gestures.AddComponent<TapRecognizer>();
		gestures.AddComponent<DragRecognizer>();
		gestures.AddComponent<PinchRecognizer>();
		gestures.AddComponent<GestureManager>();

		// The version label and progress bar are children of the splash and are handed to the wait
		// component, which is added first because the load reaction below takes it as its trigger.
		var splash = new GameObject("Splash");
		var version = new GameObject("Version").AddComponent<UILabel>();
		version.transform.parent = splash.transform;
		var progress = new GameObject("Progress").AddComponent<UISlider>();
		progress.transform.parent = splash.transform;
		var wait = splash.AddComponent<WaitForSystemInteraction>()
			.SetField("m_versionText", version)
			.SetField("m_progressBar", progress);
		splash.AddComponent<LoadSceneReaction>().SetField("m_trigger", wait);
	}

	/// <summary>
	/// The front end: the select-game screen with its save slots and options menu, under the UI camera; the screens it opens are
	/// prefabs (kept under an inactive holder, as assets are out of the scene).
	/// </summary>
	private static void BuildFrontEnd(GameLevelArea[] levels, PropertiesMap build)
	{
		var root = UIRoot();
		// The holder is deactivated before anything is added, so every prefab beneath it stays
		// inactive and hidden; the screens that use them hold them only as references.
		var prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);

		var slot = Child(prefabs, "SaveSlot", 0f, 0f).AddComponent<SaveSlotView>();
		// The name is a pressable label, but the slot keeps its UILabel; the time sits 40 below
		// and the delete button 250 to the right.
		slot.SetField("m_slotName", Button(slot.transform, "Name", 0f, 0f, null).GetComponent<UILabel>())
			.SetField("m_modificationTime", Label(slot.transform, "Time", 0f, -40f, null))
			.SetField("m_deleteButton", Button(slot.transform, "Delete", 250f, 0f, "FrontEnd_SelectGameScreen_Delete"));

		// Screens are built innermost first (reset game, main options, level select) so each
		// exists when it is handed to the screen that opens it.
		var resetGame = MenuScreen<ResetGameScreen>(prefabs, "ResetGameScreen", "FrontEnd_ResetGame_Heading");
		Label(resetGame.transform, "Text", 0f, 100f, "FrontEnd_ResetGame_Text");
		resetGame.SetField("m_confirmButton", UIButton(resetGame.transform, "Confirm", 0f, -100f, "FrontEnd_ResetGame_Confirm"));
		var mainOptions = MenuScreen<MainOptionsScreen>(prefabs, "MainOptionsScreen", "FrontEnd_MainOptions_Heading");
		// OptionsOf fetches the main options screen's own reset-game entry; the chained calls fill
		// its button and the screen it opens.
		OptionsOf(mainOptions, "m_resetGame").SetField("m_button", UIButton(mainOptions.transform, "ResetGame", 0f, 0f, "FrontEnd_ResetGame_Heading"))
			.SetField("m_screenPrefab", resetGame);

		var levelSlot = Child(prefabs, "LevelSlot", 0f, 0f).AddComponent<DisplayLevelData>();
		levelSlot.SetField("m_levelTitleLabel", Label(levelSlot.transform, "Title", 0f, 0f, null))
			.SetField("m_levelDescriptionLabel", Label(levelSlot.transform, "Synopsis", 0f, -30f, null))
			.SetField("m_levelPreviewTexture", Child(levelSlot.transform, "Preview", -300f, 0f).AddComponent<UITexture>());
		// The whole slot is pressable: a 600×80 collider, and a button whose click calls the
		// slot's LoadLevel method by name.
		levelSlot.gameObject.AddComponent<BoxCollider>().size = new Vector3(600f, 80f, 1f);
		levelSlot.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(levelSlot, "LoadLevel"));
		var levelSelect = MenuScreen<LevelSelectScreen>(prefabs, "LevelSelectScreen", "FrontEnd_LevelSelect_Heading");
		// The levels go in as a new list; the slot is given as its GameObject, and the levels grid
		// spaces cells 120 apart.
		levelSelect.SetField("m_levelData", new System.Collections.Generic.List<GameLevelArea>(levels))
			.SetField("m_levelUIPrefab", levelSlot.gameObject)
			.SetField("m_scrollviewContainer", Grid(levelSelect.transform, "Levels", 0f, 200f, 120f));
		OptionsOf(levelSelect, "m_options").SetField("m_button", UIButton(levelSelect.transform, "Options", 400f, 330f, "FrontEnd_Options_Heading"))
			.SetField("m_screenPrefab", mainOptions);

		var credits = MenuScreen<Credits>(prefabs, "CreditsScreen", "FrontEnd_Credits_Heading");
		Label(credits.transform, "Text", 0f, 0f, "FrontEnd_Credits_Text");

		// The volume slider prefab gets a 300×40 collider; the options menu takes it together with
		// a spawn point at its own origin.
		var volume = Child(prefabs, "Volume", 0f, 0f).AddComponent<VolumeSelect>();
		var slider = Child(volume.transform, "Slider", 0f, 0f).AddComponent<UISlider>();
		slider.gameObject.AddComponent<BoxCollider>().size = new Vector3(300f, 40f, 1f);
		volume.SetField("m_slider", slider);

		// The select-game screen is the only screen built active under the camera; every other
		// screen reaches it through the fields set below.
		var screen = Child(root, "SelectGameScreen", 0f, 0f).AddComponent<SelectGameScreen>();
		Label(screen.transform, "Heading", 0f, 330f, "FrontEnd_SelectGameScreen_Heading");
		var options = Child(screen.transform, "OptionsMenu", 250f, 0f).AddComponent<OptionsMenu>();
		Label(options.transform, "Heading", 0f, 330f, "FrontEnd_Options_Heading");
		var extra = Grid(options.transform, "Extra", 0f, -200f, 50f);
		// The level-select button sits on a "Button" child of its own "LevelSelect" object rather
		// than directly under the menu; only that button's collider is stored.
		options.SetField("m_credits", Button(options.transform, "Credits", 0f, 270f, "FrontEnd_Options_Credits"))
			.SetField("m_debugLevelSelect", Button(Child(options.transform, "LevelSelect", 0f, 220f).transform, "Button", 0f, 0f, "FrontEnd_Options_LevelSelect"))
			.SetField("m_emailSupport", Button(options.transform, "EmailSupport", 0f, 170f, "FrontEnd_Options_EmailSupport"))
			.SetField("m_rateThisGame", Button(options.transform, "RateThisGame", 0f, 120f, "FrontEnd_Options_RateThisGame"))
			.SetField("m_takeSurvey", Button(options.transform, "TakeSurvey", 0f, 70f, "FrontEnd_Options_TakeSurvey"))
			.SetField("m_volumeSliderSpawnPoint", Child(options.transform, "VolumeSpawnPoint", 0f, 0f).transform)
			.SetField("m_volumeSliderPrefab", volume)
			.SetField("m_buildInformation", build)
			.SetField("m_extraGrid", extra);
		// One row per value of the network enum: the row is named after the value and holds the
		// social button logic and a state label 150 to the right. Its button fills the menu field
		// "m_" plus the name with its first letter lower-cased, so a value named Twitter would
		// fill m_twitter.
		foreach (OptionMenuSocialButtonLogic.Network network in System.Enum.GetValues(typeof(OptionMenuSocialButtonLogic.Network)))
		{
			var button = Child(extra.transform, network.ToString(), 0f, 0f);
			button.AddComponent<OptionMenuSocialButtonLogic>().SetField("m_network", network)
				.SetField("m_stateLabel", Label(button.transform, "State", 150f, 0f, null));
			options.SetField("m_" + char.ToLower(network.ToString()[0]) + network.ToString().Substring(1),
				Button(button.transform, "Button", 0f, 0f, "FrontEnd_Options_" + network));
		}
		// English goes at x -60 and French at x 60; the key takes the locale's name, as in
		// FrontEnd_Options_Language_fr.
		foreach (Locale locale in new[] { Locale.en, Locale.fr })
		{
			var language = Button(options.transform, locale.ToString(), locale == Locale.en ? -60f : 60f, -100f, "FrontEnd_Options_Language_" + locale);
			language.gameObject.AddComponent<Language>().SetField("m_locale", locale);
		}

		screen.SetField("m_slotPrefab", slot)
			.SetField("m_slotGrid", Grid(screen.transform, "Slots", -350f, 200f, 120f))
			.SetField("m_optionsMenu", options);
		// The select-game screen's own non-public entries for level select and credits are given
		// the screen prefabs they open.
		OptionsOf(screen, "m_levelSelect").SetField("m_screenPrefab", levelSelect);
		OptionsOf(screen, "m_credits").SetField("m_screenPrefab", credits);
	}

	/// <summary>
	/// A level's complete scene: the screen prefab that LevelCompleteInfo creates, with the rating popup it may show.
	/// </summary>
	private static void BuildLevelComplete(string level, GameArea frontEnd, PropertiesMap build)
	{
		var root = UIRoot();
		var prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);

		// The popup is built before the screen because the screen keeps the popup's GameObject as
		// its prefab, along with a child of itself as the place to put it.
		var popup = Child(prefabs, "RatingPopup", 0f, 0f).AddComponent<RatingPopup>();
		Label(popup.transform, "Question", 0f, 100f, "RatingPopup_Question");
		popup.SetField("m_likeButton", Button(popup.transform, "Like", -150f, 0f, "RatingPopup_Like"))
			.SetField("m_notLikeButton", Button(popup.transform, "NotLike", 150f, 0f, "RatingPopup_NotLike"))
			.SetField("m_closeButton", Button(popup.transform, "Close", 300f, 150f, "FrontEnd_Close"))
			.SetField("m_buildInformation", build);

		// The screen is itself a prefab, not placed under the camera; LevelCompleteInfo gets it
		// and the camera transform as the parent to create it under.
		var screen = Child(prefabs, "LevelCompleteScreen", 0f, 0f).AddComponent<LevelCompleteScreen>();
		screen.SetField("m_title", Label(screen.transform, "Title", 0f, 300f, null))
			.SetField("m_description", Label(screen.transform, "Description", 0f, 250f, null))
			.SetField("m_background", Child(screen.transform, "Background", 0f, 0f).AddComponent<UITexture>())
			.SetField("m_continue", Button(screen.transform, "Continue", -200f, -250f, "LevelComplete_Continue"))
			.SetField("m_quit", Button(screen.transform, "Quit", 200f, -250f, "LevelComplete_Quit"))
			.SetField("m_twitter", Button(screen.transform, "Twitter", -100f, -320f, "FrontEnd_Options_Twitter"))
			.SetField("m_facebook", Button(screen.transform, "Facebook", 100f, -320f, "FrontEnd_Options_Facebook"))
			.SetField("m_ratingPopupPrefab", popup.gameObject)
			.SetField("m_ratingPopupRoot", Child(screen.transform, "PopupRoot", 0f, 0f))
			.SetField("m_quitScreen", frontEnd);

		// For "Level1" the keys are "Level1Complete_Title" and "Level1Complete_Description", and
		// the texture is a 1024×768 one named "Level1CompleteBackground".
		new GameObject("LevelCompleteInfo").AddComponent<LevelCompleteInfo>()
			.SetField("m_title", level + "Complete_Title")
			.SetField("m_description", level + "Complete_Description")
			.SetField("m_backgroundTexture", new Texture2D(1024, 768) { name = level + "CompleteBackground" })
			.SetField("m_screenPrefab", screen)
			.SetField("m_screenPrefabParent", root);
	}

	/// <summary>
	/// The end credits, left with the back button.
	/// </summary>
	private static void BuildEndCredits()
	{
		// Unlike the front end's credits prefab, these credits are built active under the camera,
		// with the back button on the same object. The end-credits screen on its own root object
		// holds them.
		var credits = Child(UIRoot(), "Credits", 0f, 0f).AddComponent<Credits>();
		credits.gameObject.AddComponent<BackButton>();
		Label(credits.transform, "Heading", 0f, 330f, "FrontEnd_Credits_Heading");
		Label(credits.transform, "Text", 0f, 0f, "FrontEnd_Credits_Text");
		new GameObject("EndCreditsScreen").AddComponent<EndCreditsScreen>().SetField("m_credits", credits);
	}

	/// <summary>
	/// NGUI's UI camera: orthographic, one unit a pixel, seeing from 10 units before it to 10 after.
	/// </summary>
	private static Transform UIRoot()
	{
		// Each call makes a new camera; the front end, level-complete and end-credits builders
		// each call it once. The MainCamera tag lets Camera.main find it.
		var camera = new GameObject("UICamera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.orthographic = true;
		// At a screen height of 768 the size is 384, so the view runs from y -384 to 384, and
		// headings placed at y 330 sit near the top.
		camera.orthographicSize = Screen.height / 2f;
		camera.nearClipPlane = -10f;
		camera.farClipPlane = 10f;
		camera.gameObject.AddComponent<UICamera>();
		return camera.transform;
	}

	/// <summary>
	/// The parent is set before the local position, so x and y are offsets from the parent; z is
	/// always 0.
	/// </summary>
	private static GameObject Child(Transform parent, string name, float x, float y)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>
	/// A label showing the localised text of its key (none: the code sets it).
	/// </summary>
	private static UILabel Label(Transform parent, string name, float x, float y, string key)
	{
		// Every label carries a localiser with its key, and so does every button, since buttons
		// are built from labels.
		var label = Child(parent, name, x, y).AddComponent<UILabel>();
		label.gameObject.AddComponent<NGUILocaliser>().SetField("m_key", key);
		return label;
	}

	/// <summary>
	/// A label the pointer can press.
	/// </summary>
	private static BoxCollider Button(Transform parent, string name, float x, float y, string key)
	{
		// Returns the collider rather than the label, so callers that need the label reach it
		// through GetComponent or gameObject; every such button is 200×40.
		var box = Label(parent, name, x, y, key).gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(200f, 40f, 1f);
		return box;
	}

	private static UIButton UIButton(Transform parent, string name, float x, float y, string key)
	{
		// Adds the NGUI button beside the collider, for fields that take a UIButton.
		return Button(parent, name, x, y, key).gameObject.AddComponent<UIButton>();
	}

	/// <summary>
	/// A column of cells.
	/// </summary>
	private static UIGrid Grid(Transform parent, string name, float x, float y, float cellHeight)
	{
		var grid = Child(parent, name, x, y).AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = cellHeight;
		return grid;
	}

	/// <summary>
	/// A menu screen prefab with its heading and close button; it hides the screen it opens from.
	/// </summary>
	private static T MenuScreen<T>(Transform prefabs, string name, string headingKey) where T : MenuScreenLogic
	{
		// Every menu screen puts its heading at y 330 and its close button at the top left, x
		// -400.
		var screen = Child(prefabs, name, 0f, 0f).AddComponent<T>();
		screen.gameObject.AddComponent<ScreenLayout>().SetField("m_heading", Label(screen.transform, "Heading", 0f, 330f, headingKey));
		return screen.SetField("m_closeScreenButton", UIButton(screen.transform, "Close", -400f, 330f, "FrontEnd_Close"))
			.SetField("m_disablePreviousOnActivate", true);
	}

	/// <summary>
	/// A screen's way to a sub-screen (Options, filled in when the screen is made).
	/// </summary>
	private static object OptionsOf(MenuScreenLogic screen, string field)
	{
		// Reads a non-public instance field by name from the screen's runtime type. These flags do
		// not find private fields declared on a base class, and for a name that is not found
		// GetField returns null, so GetValue then throws.
		return screen.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);
	}

	/// <summary>
	/// A social network's service, with its provider for the platform it is made for.
	/// </summary>
	private static GameObject AddSocialManager<TManager, TProvider>(string name, RuntimePlatform platform) where TManager : Component where TProvider : Component
	{
		// Returns the shared object so callers can tag it or give it children.
		var manager = new GameObject(name);
		manager.AddComponent<TManager>();
		manager.AddComponent<TProvider>().SetField("m_platforms", new[] { platform });
		return manager;
	}

	/// <summary>
	/// The object removes itself when the game runs on another platform, or on Android on another device family.
	/// </summary>
	private static GameObject KeepOnlyOn(GameObject go, RuntimePlatform platform, ProviderDevices device)
	{
		go.AddComponent<RemoveIfPlatformNOTMatch>().SetField("m_platformsToMatch", new[] { platform }).SetField("m_deviceType", device);
		return go;
	}
}
