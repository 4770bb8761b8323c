using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network.Analytics;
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
		new GameObject("DebugAssetProfiler").AddComponent<DebugAssetProfiler>();
		new GameObject("DebugRenderColliderManager").AddComponent<DebugRenderColliderManager>();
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
}
