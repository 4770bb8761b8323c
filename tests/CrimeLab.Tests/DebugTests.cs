/*
 * Tests the debug overlays and the build-dependent removers, on top of a Boot scene that holds the
 * settings, resolution and telemetry singletons. Each test sets the host's screen, platform,
 * device or debug-build flag, loads a small scene through Load, advances PlayerLoop, and reads
 * GUI.labels or Logged. Dispose restores those device values because they outlive a test. The
 * tests cover the tag labels, removal by profile, platform and device, collider scaling on small
 * screens, the asset profiler's high watermark, and collider outlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviro;
using Belviro.Components.Cameras;
using Belviro.Core;
using Belviro.Network.Analytics;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class DebugTests : GameTest, IDisposable
	{
		/// <summary>
		/// Every test starts with Boot loaded, because Settings reads ApplicationSettingsBehaviour
		/// through SingletonManager.
		/// </summary>
		public DebugTests()
		{
			Load("Boot", () =>
			{
				Add<ApplicationSettingsBehaviour>("ApplicationSettings");
				Add<ResolutionManager>("ResolutionManager");
				Add<TelemetryManager>("Telemetry");
			});
		}

		// The host's device settings are shared by every test: put them back.
		public new void Dispose()
		{
			Screen.width = 1024;
			Screen.height = 768;
			Screen.dpi = 160f;
			Application.platform = RuntimePlatform.Android;
			SystemInfo.deviceModel = "samsung GT-I9300";
			SystemInfo.graphicsDeviceVersion = "OpenGL ES 2.0";
			Debug.isDebugBuild = true;
			base.Dispose();
		}

		/// <summary>
		/// Changing a field here changes what scenes loaded afterwards read, such as the profile
		/// the removers and the profiler see.
		/// </summary>
		private static ApplicationSettings Settings
		{
			get { return SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings; }
		}

		private static List<string> Labels()
		{
			return GUI.labels.Select(label => label.Key).ToList();
		}

		private static void LoadTags()
		{
			Load("Tags", () =>
			{
				Add<ScreenSizeTag>("ScreenSize");
				Add<MetalTag>("Metal");
				Add<ProvisionProfileTag>("Profile");
				Add<TexturesSDorDHTag>("Textures");
				Add<MousePositionTag>("Mouse").m_printButtonState = true;
			});
		}

		[Fact]
		public void TheTagsShowTheScreenSizeGraphicsApiProfileTexturesAndPointer()
		{
			Screen.width = 800;
			Screen.height = 480;
			Application.platform = RuntimePlatform.IPhonePlayer;
			SystemInfo.graphicsDeviceVersion = "Metal";
			LoadTags();
			// Straight after loading, the size label is drawn without values. It is expected to be
			// filled only after more than five seconds, when the render size equals the 800x480
			// screen.
			Assert.Contains("Width: Height:", Labels());
			PlayerLoop.Run(5.1f);
			Input.mousePosition = new Vector3(12f, 34f);
			Input.SetMouseButton(0, true);
			PlayerLoop.Step();

			var labels = Labels();
			Assert.Contains("Width: 800 Height: 480 (Render Width: 800 Height: 480)", labels);
			Assert.Contains("Metal rendering", labels);
			Assert.Contains("Profile Release Development HD", labels);
			Assert.Contains("Textures HD", labels);
			Assert.Contains("Mouse: 12 34 Button: True", labels);

			// On Android the same tags add the texture format to the profile label, and they show
			// no OpenGL label while the graphics device string still reads Metal.
			Application.platform = RuntimePlatform.Android;
			LoadTags();
			PlayerLoop.Step();
			labels = Labels();
			Assert.Contains("Profile Release Development HD (ETC)", labels);
			Assert.DoesNotContain("OpenGL rendering", labels);
		}

		/// <summary>
		/// The names of the objects left once a scene of removers has started under that profile.
		/// </summary>
		private static string[] Survivors(ProfileFriendlyName profile)
		{
			// This is set before loading, so each remover reads this profile when it starts.
			Settings.friendlyProfileName = profile;
			var removers = new List<MonoBehaviour>();
			Load("Removers", () =>
			{
				removers.Add(Add<RemoveIfProfileMatchesBuild>("ReleaseDebug")
					.SetField("m_deleteProfileMatches", new[] { ProfileFriendlyName.Release }).SetField("m_debugInfoMatch", BuildDebugInfoType.Debug));
				removers.Add(Add<RemoveIfProfileMatchesBuild>("DeliveryRelease")
					.SetField("m_deleteProfileMatches", new[] { ProfileFriendlyName.Delivery }).SetField("m_debugInfoMatch", BuildDebugInfoType.Release));
				removers.Add(Add<RemoveIfProfileMatchesBuild>("DeliveryAny")
					.SetField("m_deleteProfileMatches", new[] { ProfileFriendlyName.Engineering, ProfileFriendlyName.Delivery })
					.SetField("m_debugInfoMatch", BuildDebugInfoType.Any));
				removers.Add(Add<RemoveIfDistributionProfileBuild>("Distribution"));
				removers.Add(Add<RemoveIfPlatformNOTMatch>("iOS").SetField("m_platformsToMatch", new[] { RuntimePlatform.IPhonePlayer }));
				removers.Add(Add<RemoveIfPlatformNOTMatch>("AmazonAndroid")
					.SetField("m_platformsToMatch", new[] { RuntimePlatform.Android }).SetField("m_deviceType", ProviderDevices.Amazon));
				removers.Add(Add<RemoveIfPlatformNOTMatch>("GoogleAndroid")
					.SetField("m_platformsToMatch", new[] { RuntimePlatform.Android }).SetField("m_deviceType", ProviderDevices.Google));
			});
			// One step lets every remover run. A destroyed object compares equal to null through
			// Unity's overloaded ==, so only survivors are named, in the order they were added.
			PlayerLoop.Step();
			var names = new List<string>();
			removers.ForEach(remover => { if (remover.gameObject != null) names.Add(remover.name); });
			return names.ToArray();
		}

		[Fact]
		public void AnObjectIsRemovedWhenTheProfileBuildPlatformOrDeviceMatchesItsSetting()
		{
			// Release profile with the default debug build and Android device: ReleaseDebug goes
			// because both its profile and its build match, iOS goes because the platform is not
			// the iPhone, and AmazonAndroid goes because the device is not of that kind.
			Assert.Equal(new[] { "DeliveryRelease", "DeliveryAny", "Distribution", "GoogleAndroid" }, Survivors(ProfileFriendlyName.Release));

			// With a release build on an Amazon device under Delivery, DeliveryRelease,
			// DeliveryAny, Distribution, iOS and GoogleAndroid all go, and only ReleaseDebug and
			// AmazonAndroid remain.
			Debug.isDebugBuild = false;
			SystemInfo.deviceModel = "Amazon KFTT";
			Assert.Equal(new[] { "ReleaseDebug", "AmazonAndroid" }, Survivors(ProfileFriendlyName.Delivery));
			Assert.Empty(Errors);
		}

		[Fact]
		public void BoxCollidersGrowOnSmallScreensAndTheNguiCameraFollowsTheResolution()
		{
			// At 1280x720 and 320 dpi the screen counts as small. The plain scaler grows every
			// axis by 1.5, turning (1, 2, 1) into (1.5, 3, 1.5), while the override multiplies by
			// (2, 2, 1). The orthographic size is half the 720-pixel height.
			Screen.width = 1280;
			Screen.height = 720;
			Screen.dpi = 320f;
			BoxCollider scaled = null, overridden = null;
			Camera ui = null;
			Load("Level", () =>
			{
				scaled = AddTarget("Scaled", 0f, 0f).GetComponent<BoxCollider>();
				scaled.size = new Vector3(1f, 2f, 1f);
				scaled.gameObject.AddComponent<SmallScreenColliderScaler>();
				overridden = AddTarget("Overridden", 3f, 0f).GetComponent<BoxCollider>();
				overridden.size = new Vector3(1f, 2f, 1f);
				overridden.gameObject.AddComponent<SmallScreenColliderScaler>().SetField("m_scaleFactorOverride", new Vector3(2f, 2f, 1f));
				ui = Add<Camera>("UI Camera");
				ui.orthographic = true;
				ui.gameObject.AddComponent<NGUICameraResolution>();
			});

			Assert.Equal(new Vector3(1.5f, 3f, 1.5f), scaled.size);
			Assert.Equal(new Vector3(2f, 4f, 1f), overridden.size);
			Assert.Equal(360f, ui.orthographicSize);

			// At 2048x1536 and 264 dpi the screen is not small. Both colliders go back to their
			// unscaled sizes instead of scaling again, and the orthographic size becomes 768, half
			// of 1536.
			Screen.width = 2048;
			Screen.height = 1536;
			Screen.dpi = 264f;
			PlayerLoop.Step();

			Assert.Equal(new Vector3(1f, 2f, 1f), scaled.size);
			Assert.Equal(new Vector3(1f, 2f, 1f), overridden.size);
			Assert.Equal(768f, ui.orthographicSize);
		}

		[Fact]
		public void TheAssetProfilerKeepsTheHighWatermarkAndReportsIt()
		{
			// Collecting first keeps textures from earlier tests out of the totals.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// The totals count four bytes a pixel: 64MB + 32MB + 1KB = 100664320 bytes. This is
			// shown as 96MB and is above the 83886080-byte (80MB) maximum reported in the overflow
			// event.
			var big = new Texture2D(4096, 4096) { name = "Big" };
			var wide = new Texture2D(4096, 2048) { name = "Wide" };
			var icon = new Texture2D(16, 16) { name = "Icon" };
			// Under the profile in force at this point, a sample sends no telemetry. This profiler
			// is destroyed at once so that the next scene gets a fresh singleton.
			Load("Release", () => Add<DebugAssetProfiler>("DebugAssetProfiler"));
			var profiler = SingletonManager.Get<DebugAssetProfiler>();
			profiler.TakeSample();
			Assert.DoesNotContain(Logged, line => line.StartsWith("Telemetry"));
			UnityEngine.Object.DestroyImmediate(profiler.gameObject);

			Settings.friendlyProfileName = ProfileFriendlyName.Engineering;
			Load("Tools", () =>
			{
				Add<DebugAssetProfiler>("DebugAssetProfiler");
				Add<WatermarkTag>("Watermark");
			});
			profiler = SingletonManager.Get<DebugAssetProfiler>();
			profiler.TakeSample();
			PlayerLoop.Step();
			// The label is expected in red while over the maximum, and Last takes its latest draw.
			Assert.Equal(Color.red, GUI.labels.Last(label => label.Key == "Watermark(3) = 96MB").Value);
			Assert.Single(Logged, line => line.StartsWith("Telemetry: WatermarkOverflow (WatermarkBytesMax=83886080, WatermarkBytesReached=100664320"));
			Assert.Single(Logged, line => line.StartsWith("Telemetry: AssetSummary (#Scene=Tools, Texture=100664320"));

			// With Big destroyed, the next sample counts two textures, 32MB + 1KB. The watermark
			// still keeps its 96MB high point, and the summary is still logged only once.
			UnityEngine.Object.Destroy(big);
			PlayerLoop.Step();
			profiler.TakeSample();
			profiler.ShouldDisplay = true;
			PlayerLoop.Step();

			var labels = Labels();
			Assert.Contains("Watermark(3) = 96MB", labels);
			Assert.Contains(labels, label => label.StartsWith("Texture(2) = 32MB\n") && label.Contains("Wide(Texture) = 32MB\nIcon(Texture) = 1KB\n"));
			Assert.Single(Logged, line => line.StartsWith("Telemetry: AssetSummary"));
			// This keeps Wide and Icon reachable until the last sample has counted them.
			GC.KeepAlive(new[] { wide, icon });
		}

		[Fact]
		public void CollidersBoundsAreDrawnByTheLastCameraThatRendersTheirLayer()
		{
			Camera main = null, over = null;
			Load("Level", () =>
			{
				Add<DebugRenderColliderManager>("DebugRenderColliderManager");
				main = AddCamera();
				over = Add<Camera>("Overlay");
				over.depth = 1f;
				// The overlay draws after the main camera (depth 1) but leaves out layer 8. The
				// main camera is therefore the last one to render the box, and only it gets the
				// outline component.
				over.cullingMask = ~(1 << 8);
				var box = AddTarget("Box", 1f, 0f);
				box.layer = 8;
				box.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
				// Size (2, 1, 1) turned 90 degrees about y spans 2 along z. With the centre at x =
				// 1, the corners lie at x from 0.5 to 1.5, y from -0.5 to 0.5 and z from -1 to 1.
				box.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			});
			SingletonManager.Get<DebugRenderColliderManager>().ShouldRenderColliders = true;
			PlayerLoop.Run(3.2f);

			Assert.Null(over.GetComponent<BoundBoxesDrawLines>());
			var outline = Assert.Single(main.GetComponent<BoundBoxesDrawLines>().Outlines);
			// There is one outline with 12 segments, the edges of a box. Rounding to one decimal
			// and dropping duplicates leaves its 8 corners in a fixed order.
			Assert.Equal(12, outline.Key.GetLength(0));
			var corners = outline.Key.Cast<Vector3>().Select(p => new Vector3(Mathf.Round(p.x * 10f), Mathf.Round(p.y * 10f), Mathf.Round(p.z * 10f)) / 10f)
				.Distinct().OrderBy(p => p.x).ThenBy(p => p.y).ThenBy(p => p.z);
			Assert.Equal(new[]
			{
				new Vector3(0.5f, -0.5f, -1f), new Vector3(0.5f, -0.5f, 1f), new Vector3(0.5f, 0.5f, -1f), new Vector3(0.5f, 0.5f, 1f),
				new Vector3(1.5f, -0.5f, -1f), new Vector3(1.5f, -0.5f, 1f), new Vector3(1.5f, 0.5f, -1f), new Vector3(1.5f, 0.5f, 1f),
			}, corners);

			SingletonManager.Get<DebugRenderColliderManager>().ShouldRenderColliders = false;
			PlayerLoop.Run(0.1f);
			// Switching rendering off empties the outlines within a tenth of a second, but the
			// component stays on the camera.
			Assert.Empty(main.GetComponent<BoundBoxesDrawLines>().Outlines);
		}
	}
}
