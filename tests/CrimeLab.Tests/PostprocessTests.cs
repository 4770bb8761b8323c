/*
 * Exercises the post-process chain: effects that write into a shared material, and directors that
 * feed settings to them. AddChain builds the scene camera with its pre-render stage, a compositing
 * camera drawn after it, and five effects. It always puts the preset director first in the
 * director chain, ahead of any directors the test passes. Presets turns name and offset pairs into
 * a preset group, and Clip builds animation clips that drive director fields. The tests read
 * results from the manager's material, fire interactions, and run timed frames to check how values
 * blend over time.
 */
using System.Collections.Generic;
using Belviro.Core;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class PostprocessTests : GameTest
	{
		/// <summary>
		/// Set by AddChain inside each scene load and read afterwards by the assertions.
		/// </summary>
		private PostProcessManager m_manager;
		private PostProcessInjector m_sceneStage;
		private PostProcessPresetDirector m_presets;

		private Material Material
		{
			get { return m_manager.Material; }
		}

		/// <summary>
		/// The scene camera (pre-render stage: bloom and blur work on the scene image), a compositing camera drawn after it,
		/// the effect chain, a preset director and the given directors after it.
		/// </summary>
		private void AddChain(params PostProcessDirector[] directors)
		{
			m_sceneStage = AddCamera().gameObject.AddComponent<PostProcessInjector>();
			var compositing = Add<Camera>("Compositor");
			// Depth 1 draws the compositor after the scene camera, which keeps the default depth.
			compositing.depth = 1f;
			m_manager = Add<PostProcessManager>("PostProcess");
			var go = m_manager.gameObject;
			var bloom = go.AddComponent<PostProcessBloomEffect>();
			// Bloom and blur work on the scene image in the pre-render stage rather than in
			// compositing.
			bloom.Composition = false;
			var blur = go.AddComponent<PostProcessBlurEffect>();
			blur.Composition = false;
			m_manager.Material = new Material();
			m_manager.PreRenderStage = m_sceneStage;
			m_manager.PostRenderStage = compositing.gameObject.AddComponent<PostProcessCompositor>();
			m_manager.SetField("m_effectChain", new PostProcessEffect[] { bloom, blur, go.AddComponent<PostProcessCompositeEffect>(),
				go.AddComponent<PostProcessVignetteEffect>(), go.AddComponent<PostProcessLensEffect>() });
			m_presets = go.AddComponent<PostProcessPresetDirector>();
			// A linear ratio curve maps blend time straight to blend ratio.
			m_presets.RatioCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			var chain = new List<PostProcessDirector> { m_presets };
			chain.AddRange(directors);
			m_manager.SetField("m_directorChain", chain.ToArray());
		}

		/// <summary>
		/// Pairs of setting name and offset.
		/// </summary>
		private static PostProcessPresetGroup Presets(GameObject go, float duration, params object[] adjustments)
		{
			// Reuses an existing group, so a second call on the same object replaces its
			// adjustments and duration instead of adding another group.
			var group = go.GetComponent<PostProcessPresetGroup>() ?? go.AddComponent<PostProcessPresetGroup>();
			var presets = new List<PostProcessPreset>();
			// Adjustments come as pairs, e.g. ("Brightness", 1.5f) gives one preset with that name
			// and offset.
			for (int i = 0; i < adjustments.Length; i += 2)
			{
				presets.Add(new PostProcessPreset { Name = (string)adjustments[i], Offset = (float)adjustments[i + 1] });
			}
			group.Adjustments = presets.ToArray();
			group.Duration = duration;
			return group;
		}

		private static PostProcessPresetReaction PresetReaction(string name, Interaction trigger, float duration, params object[] adjustments)
		{
			var reaction = Add<PostProcessPresetReaction>(name).SetField("m_trigger", trigger);
			Presets(reaction.gameObject, duration, adjustments);
			return reaction;
		}

		private static AnimationClip Clip<T>(string name, string field, params float[] timeValues)
		{
			var curve = new AnimationCurve();
			for (int i = 0; i < timeValues.Length; i += 2)
			{
				curve.AddKey(timeValues[i], timeValues[i + 1]);
			}
			// The length is the time of the last key, e.g. (0, 0, 0.5, 1) gives a 0.5 s clip;
			// fewer than two values throws.
			var clip = new AnimationClip { name = name, length = timeValues[timeValues.Length - 2] };
			clip.SetCurve("", typeof(T), field, curve);
			return clip;
		}

		[Fact]
		public void TheChainRunsEachEffectOnItsStageAndPresetReactionsBlendFromWhereTheLastLeftOff()
		{
			ManualInteraction brighten = null, darken = null;
			Material wall = null, statue = null;
			Load("Chain", () =>
			{
				AddChain();
				// Mask 1 covers only layer 0, where the wall and statue renderers sit.
				m_presets.SetField("m_layerMask", (LayerMask)1);
				wall = new Material();
				wall.SetFloat("Saturation", 0.5f);
				Add<MeshRenderer>("Wall").sharedMaterial = wall;
				brighten = Add<ManualInteraction>("Brighten");
				statue = new Material();
				statue.SetFloat("Saturation", 0.5f);
				var model = Add<MeshRenderer>("Statue");
				model.sharedMaterial = statue;
				var identity = new RuntimeIdentity();
				model.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", identity);
				// The statue claims the identity set as the group's Model, so its material keeps
				// Saturation 0.5 while the wall's rises by the 0.5 offset to 1.
				PresetReaction("Bright", brighten, 1f, "Brightness", 1.5f, "BlurSwitch", 1f, "Blurriness", 0.8f, "Saturation", 0.5f)
					.GetComponent<PostProcessPresetGroup>().Model = identity;
				darken = Add<ManualInteraction>("Darken");
				PresetReaction("Dark", darken, 1f, "Brightness", -0.8f);
			});
			var sceneImage = (RenderTexture)Material.GetTexture("_InputTex");
			// The scene image fed to the material is full screen width.
			Assert.Equal(Screen.width, sceneImage.width);
			Assert.Equal(1f, Material.GetFloat("_Brightness"));
			Assert.False(Material.IsKeywordEnabled("BLUR_ON"));

			brighten.Fire();
			PlayerLoop.Run(0.5f);
			// Halfway through the 1 s blend, brightness is between its base of 1 and its end value
			// of 2.
			Assert.InRange(Material.GetFloat("_Brightness"), 1.6f, 1.9f);
			PlayerLoop.Run(0.7f);
			Assert.Equal(2f, Material.GetFloat("_Brightness"));
			Assert.Equal(1.5f, Material.GetFloat("_Saturation"), 3);
			Assert.Equal(1f, wall.GetFloat("Saturation"), 3);
			Assert.Equal(0.5f, statue.GetFloat("Saturation"), 3);
			Assert.True(Material.IsKeywordEnabled("BLUR_ON"));
			Assert.Equal(0.8f, Material.GetFloat("_GlobalBlur"), 3);
			// With blur on, the pre-render source shrinks to a quarter of the screen width while
			// _MainTex keeps the full scene image.
			Assert.Equal(Screen.width / 4, m_sceneStage.Source.width);
			Assert.Same(sceneImage, Material.GetTexture("_MainTex"));
			var blurred = m_sceneStage.Source;
			PlayerLoop.Step();
			// The previous frame's reduced source is released after one step and a new one
			// allocated.
			Assert.Equal(0, Profiler.GetRuntimeMemorySize(blurred));
			Assert.NotEqual(0, Profiler.GetRuntimeMemorySize(m_sceneStage.Source));

			darken.Fire();
			PlayerLoop.Run(0.5f);
			// Darkening blends from 2, where brightening left off, not from the base of 1, ending
			// at 0.2; blur stays on because this group does not set it.
			Assert.InRange(Material.GetFloat("_Brightness"), 1.2f, 1.5f);
			PlayerLoop.Run(0.7f);
			Assert.Equal(0.2f, Material.GetFloat("_Brightness"), 3);
			Assert.True(Material.IsKeywordEnabled("BLUR_ON"));
		}

		[Fact]
		public void RegionsDimByTheCameraBodyGlareFollowsEmissiveZonesInViewAndCameraPointsBringTheirPresets()
		{
			NavigationManager navigation = null;
			GameObject desk = null, hall = null;
			Load("Directors", () =>
			{
				var regions = Add<EffectRegionsDirector>("Regions").SetField("m_damping", 10f);
				var glare = Add<GlareDirector>("Glare").SetField("m_raycastLayers", (LayerMask)1)
					.SetField("m_contrastCurve", AnimationCurve.Linear(0f, 0f, 2f, 1f));
				var focus = Add<FocusDirector>("Focus");
				AddChain(regions, glare, focus);
				Camera.main.gameObject.AddComponent<Rigidbody>();
				// A rigidbody and a small box on the camera make it enter the region trigger
				// volumes.
				Camera.main.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
				// The cellar spans z 15 to 25 and the corner z 20 to 24, each scaling brightness
				// by 0.5: at z 17 only the cellar applies (0.5); at z 22 both apply (0.25).
				foreach (var region in new[] { new { Name = "Cellar", Z = 20f, Size = 10f }, new { Name = "Corner", Z = 22f, Size = 4f } })
				{
					var volume = Add<BoxCollider>(region.Name);
					volume.gameObject.layer = 8;
					volume.isTrigger = true;
					volume.size = Vector3.one * region.Size;
					volume.transform.position = new Vector3(0f, 0f, region.Z);
					volume.gameObject.AddComponent<EffectRegion>();
					volume.gameObject.AddComponent<RegionalPostProcInfo>().SetField("m_scale", 0.5f).SetField("m_director", regions);
				}
				var window = Add<BoxCollider>("Window");
				window.size = new Vector3(500f, 500f, 1f);
				window.transform.position = new Vector3(0f, 0f, 50f);
				// The emissive window lies ahead of the camera's starting forward direction,
				// raising contrast; turned 180° at z -10 the camera no longer sees it and contrast
				// returns to 1.
				window.gameObject.AddComponent<GlareEmissionZone>();

				focus.PresetDirector = m_presets;
				// The focus director's own presets switch the vignette off; they are expected to
				// apply at camera points that carry no preset group, such as the hall.
				Presets(focus.gameObject, 0.5f, "VignetteSwitch", 0f, "VignetteRadius", 0f);
				navigation = Add<NavigationManager>("Navigation");
				navigation.enabled = false;
				Add<GameSpecificGlobals>("Globals").m_navigationManager = navigation;
				desk = new GameObject("Desk");
				desk.SetActive(false);
				desk.AddComponent<InspectionPointBehaviour>();
				// The desk point brings a group that switches the vignette on with radius 0.6.
				Presets(desk, 0.5f, "VignetteSwitch", 1f, "VignetteRadius", 0.6f);
				hall = new GameObject("Hall");
				hall.SetActive(false);
				hall.AddComponent<NavigationPointBehaviour>();
			});
			var camera = Camera.main.transform;

			PlayerLoop.Run(2f);
			Assert.InRange(Material.GetFloat("_Contrast"), 1.7f, 1.81f);
			Assert.Equal(1f, Material.GetFloat("_Brightness"), 2);
			camera.position = new Vector3(0f, 0f, 17f);
			PlayerLoop.Run(1f);
			Assert.Equal(0.5f, Material.GetFloat("_Brightness"), 2);
			camera.position = new Vector3(0f, 0f, 22f);
			PlayerLoop.Run(1f);
			Assert.Equal(0.25f, Material.GetFloat("_Brightness"), 2);
			camera.position = new Vector3(0f, 0f, -10f);
			camera.rotation = Quaternion.Euler(0f, 180f, 0f);
			PlayerLoop.Run(3f);
			Assert.Equal(1f, Material.GetFloat("_Brightness"), 2);
			Assert.Equal(1f, Material.GetFloat("_Contrast"), 1);

			// Sets the current camera point by reflection and refreshes, in place of moving
			// through navigation.
			navigation.SetField("m_currentCameraPoint", desk.GetComponent<CameraPointBehaviour>()).RefreshCurrentCameraPointBehaviour();
			PlayerLoop.Run(0.7f);
			Assert.True(Material.IsKeywordEnabled("VIGNETTE_ON"));
			Assert.Equal(0.6f, Material.GetFloat("_VignetteRadius"), 3);
			navigation.SetField("m_currentCameraPoint", hall.GetComponent<CameraPointBehaviour>()).RefreshCurrentCameraPointBehaviour();
			PlayerLoop.Run(0.7f);
			Assert.False(Material.IsKeywordEnabled("VIGNETTE_ON"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheQualityDirectorAnimatesItsEffectOffAndOnAsTheFrameRateMovesTheQualityLevel()
		{
			Load("Boot", () => Add<QualityManager>("Quality"));
			Load("Quality", () =>
			{
				var quality = Add<QualityDirector>("QualityBloom");
				quality.m_scaleName = "BloomSwitch";
				quality.m_qualityLimit = 5;
				var animation = quality.gameObject.AddComponent<Animation>();
				// The enable clip ramps m_effectScale from 0 to 1 over 0.5 s, and the disable clip
				// ramps it back to 0.
				animation.AddClip(Clip<QualityDirector>("QualityDirectorEnableEffect", "m_effectScale", 0f, 0f, 0.5f, 1f), "QualityDirectorEnableEffect");
				animation.AddClip(Clip<QualityDirector>("QualityDirectorDisableEffect", "m_effectScale", 0f, 1f, 0.5f, 0f), "QualityDirectorDisableEffect");
				AddChain(quality);
			});
			var manager = SingletonManager.Get<QualityManager>();
			Assert.True(Material.IsKeywordEnabled("BLOOM_ON"));
			// A finite bloom scale at startup shows the initial effect scale produced a usable
			// value.
			Assert.False(float.IsInfinity(Material.GetFloat("_BloomScale")));

			// At 10 fps the quality level falls to 4, below the limit of 5, and bloom is animated
			// off; at 60 fps it returns to 5 and bloom comes back on.
			PlayerLoop.Run(2.5f, 0.1f);
			Assert.Equal(4, manager.Quality);
			Assert.False(Material.IsKeywordEnabled("BLOOM_ON"));

			PlayerLoop.Run(2.5f, 1f / 60f);
			Assert.Equal(5, manager.Quality);
			Assert.True(Material.IsKeywordEnabled("BLOOM_ON"));
		}

		[Fact]
		public void TheSceneStaysBlurredUntilTheLastModalRequestIsReleasedAndTheLightSwitchDipsTheBrightness()
		{
			ManualInteraction lightSwitch = null;
			Reaction adjust = null;
			Load("Fade", () =>
			{
				var adjustment = Add<LightswitchAdjustment>("LightSwitch");
				var animation = adjustment.gameObject.AddComponent<Animation>();
				// The flicker dips the brightness multiplier from 1 to 0.2 at 0.5 s and returns to
				// 1 at 1 s; the reaction completes only after that.
				animation.clip = Clip<LightswitchAdjustment>("Flicker", "m_brightnessMultiplier", 0f, 1f, 0.5f, 0.2f, 1f, 1f);
				animation.playAutomatically = false;
				var fade = Add<SceneFadeDirector>("Fade")
					.SetField("m_ActivationReaction", PresetReaction("Blur", null, 0.3f, "BlurSwitch", 1f, "Blurriness", 1f))
					.SetField("m_DeactivationReaction", PresetReaction("Unblur", null, 0.3f, "BlurSwitch", 0f, "Blurriness", 0f));
				AddChain(fade, adjustment);
				lightSwitch = Add<ManualInteraction>("Switch");
				adjust = Add<StartLightSwitchAdjustmentReaction>("Adjust").SetField("m_trigger", lightSwitch).SetField("m_adjustment", adjustment);
			});

			// Two outstanding requests keep the scene blurred; releasing the first leaves blur on,
			// and only releasing the last one runs the unblur reaction.
			var inspector = SceneFadeDirector.Request();
			var chat = SceneFadeDirector.Request();
			PlayerLoop.Run(0.5f);
			Assert.True(Material.IsKeywordEnabled("BLUR_ON"));
			Assert.Equal(1f, Material.GetFloat("_GlobalBlur"), 3);
			inspector.Dispose();
			PlayerLoop.Run(0.5f);
			Assert.True(Material.IsKeywordEnabled("BLUR_ON"));
			chat.Dispose();
			PlayerLoop.Run(0.5f);
			Assert.False(Material.IsKeywordEnabled("BLUR_ON"));

			bool adjusted = false;
			adjust.Completed += () => adjusted = true;
			lightSwitch.Fire();
			PlayerLoop.Run(0.5f);
			Assert.InRange(Material.GetFloat("_Brightness"), 0.15f, 0.4f);
			Assert.False(adjusted);
			PlayerLoop.Run(0.7f);
			Assert.True(adjusted);
			Assert.Equal(1f, Material.GetFloat("_Brightness"), 3);
		}
	}
}
