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
using Belviro.Social.GooglePlay;
using Belviro.Social.Twitter;
using Belviro.Social.Twitter.Providers;
using CrimeLab;
using UnityEngine;

/// <summary>
/// The build's scenes, as the Unity project's scene files would hold them: which objects, which components, which serialized values.
/// </summary>
public static class Scenes
{
	public const string LoadSystem = "LoadSystem";
	public const string FrontEnd = "FrontEnd";

	/// <summary>
	/// Fills the player's scene table.
	/// </summary>
	public static void Register()
	{
		var frontEnd = new GameArea { name = FrontEnd, Name = FrontEnd };
		var loadSystem = new GameArea { name = LoadSystem, Name = LoadSystem, NextArea = frontEnd };
		Application.Scenes[LoadSystem] = () => BuildLoadSystem(new[] { loadSystem, frontEnd });
		Application.Scenes[FrontEnd] = () => new GameObject("FrontEnd");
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
		AddSocialManager<RSFacebookManager, P31FacebookProvider>("Facebook", RuntimePlatform.Android);
		AddSocialManager<RSTwitterManager, P31TwitterProvider>("Twitter", RuntimePlatform.Android);
		AddSocialManager<GooglePlayManager, GoogleNativeProvider>("GooglePlay", RuntimePlatform.Android);
		AddSocialManager<GameCenterManager, UnityGameCenterProvider>("GameCenter", RuntimePlatform.IPhonePlayer);
		var prefs = new GameObject("PlayerPrefs");
		prefs.AddComponent<PlayerPrefsManager>();
		prefs.AddComponent<AzureCloudPlayerPrefsProvider>().SetField("m_server", Servers.Impala);
		prefs.AddComponent<Prime31CloudPlayerPrefs>().SetField("m_platforms", new[] { RuntimePlatform.IPhonePlayer });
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
	/// A social network's service, with its provider for the platform it is made for.
	/// </summary>
	private static void AddSocialManager<TManager, TProvider>(string name, RuntimePlatform platform) where TManager : Component where TProvider : Component
	{
		var manager = new GameObject(name);
		manager.AddComponent<TManager>();
		manager.AddComponent<TProvider>().SetField("m_platforms", new[] { platform });
	}
}
