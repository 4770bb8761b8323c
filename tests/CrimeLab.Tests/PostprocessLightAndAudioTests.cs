/*
 * Exercises room lighting switches that are restored from a save, reverb zones that drive the
 * camera's audio filter, and Fabric audio prefab loading with replay of the last audio state.
 * Scenes are built through a build lambda, which the tests can run again after a save to check
 * what the reload restores. Structs fills private nested struct arrays by reflection for
 * components whose serialized data is not public. Print wraps a console print as the child of a
 * compound reaction, so each branch of a switch leaves a line in the log.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Belviro.Core;
using CrimeLab.Lightmapping;
using Fabric;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class PostprocessLightAndAudioTests : GameTest
	{
		/// <summary>
		/// An array of the owner's private serialized struct, each item given as field name and value pairs.
		/// </summary>
		private static Array Structs<TOwner>(string type, params object[][] items)
		{
			// GetNestedType with NonPublic only finds private or internal nested types; the helper
			// is meant for types hidden inside the owner.
			var itemType = typeof(TOwner).GetNestedType(type, BindingFlags.NonPublic);
			var array = Array.CreateInstance(itemType, items.Length);
			for (int i = 0; i < items.Length; ++i)
			{
				// The new item is boxed as object, so SetValue changes that box; the box is only
				// copied into the array afterwards, which keeps the field values.
				object item = Activator.CreateInstance(itemType);
				// Items are read as pairs, e.g. {"PrefabName", "Rain", "ResourceLocation",
				// "Audio/Weather"} sets two fields; an odd count runs past the end of the pair
				// list.
				for (int f = 0; f < items[i].Length; f += 2)
				{
					itemType.GetField((string)items[i][f]).SetValue(item, items[i][f + 1]);
				}
				array.SetValue(item, i);
			}
			return array;
		}

		private static CompoundReaction Print(string text)
		{
			// The compound starts with an empty reaction list, and the print is placed under it as
			// a child.
			var compound = Add<CompoundReaction>(text).SetField("m_reactions", new List<Reaction>());
			Add<PrintToConsoleReaction>(text + " print").SetField("m_text", text).transform.parent = compound.transform;
			return compound;
		}

		[Fact]
		public void ARoomSwitchesItsLightsLightmapsProbesReactionsAndHighlightAndIsRestoredFromTheSave()
		{
			var day = new LightProbes();
			var night = new LightProbes();
			ManualInteraction flick = null, toggle = null, save = null;
			Light lamp = null;
			Renderer floor = null, face = null, poster = null;
			// The same build runs again after saving, so every captured component is replaced by
			// the reloaded scene's copy.
			Action build = () =>
			{
				AddCamera();
				var room = Add<Room>("Kitchen");
				// Index 1 is the lightmap that the room's affected renderers switch to when the
				// light goes off, as the floor assertions show.
				room.m_otherMapIndex = 1;
				room.gameObject.AddComponent<RoomReactionDriver>().SetField("m_goneToDefault", Print("lit")).SetField("m_goneToOther", Print("dark"))
					.SetField("m_goneToOtherByUser", Print("switched off"));
				flick = Add<ManualInteraction>("Switch");
				Add<SwitchLightReaction>("Flick").SetField("m_trigger", flick).SetField("m_room", room);
				lamp = Add<Light>("Lamp");
				lamp.gameObject.AddComponent<SwitchableLight>().SetField("m_room", room);
				floor = Add<MeshRenderer>("Floor");
				floor.gameObject.AddComponent<AffectedByLight>().SetField("m_room", room);
				// Probe set 0 is expected while the room is lit and set 1 once it is switched off.
				Add<LightProbeSwitcher>("Probes").m_probes = new[] { day, night };
				var highlight = Add<CharacterHighlight>("Highlight");
				highlight.ParentRoom = room;
				highlight.SpecularAnchor = highlight.DiffuseAnchor = highlight.transform;
				face = Add<MeshRenderer>("Face");
				face.sharedMaterial = new Material();
				highlight.SetField("m_targetHierarchy", face.transform);
				poster = Add<MeshRenderer>("Poster");
				// The poster starts on lightmap 0; the toggle reaction is expected to move it to
				// 1.
				poster.lightmapIndex = 0;
				toggle = Add<ManualInteraction>("Toggle");
				Add<ToggleLightMapReaction>("ToggleLightmap").SetField("m_trigger", toggle).SetField("m_objects", new[] { poster.gameObject });
				save = Add<ManualInteraction>("Save");
				Add<SaveCaptureReaction>("Saver").SetField("m_trigger", save);
			};
			BootSaveSlots();
			Load("House", build);
			PlayerLoop.Step();
			Assert.True(lamp.enabled);
			Assert.Same(day, LightmapSettings.lightProbes);
			// With the room lit, the highlight intensity is 1; it drops to 0 when the room goes
			// dark.
			Assert.Equal(1f, face.sharedMaterial.GetFloat("_HighlightIntensity0"));

			flick.Fire();
			toggle.Fire();
			PlayerLoop.Step();
			Assert.False(lamp.enabled);
			Assert.Equal(1, floor.lightmapIndex);
			Assert.Equal(1, poster.lightmapIndex);
			Assert.Same(night, LightmapSettings.lightProbes);
			Assert.Equal(0f, face.sharedMaterial.GetFloat("_HighlightIntensity0"));
			Assert.Contains("dark", Logged);
			// A switch by the user logs both the generic dark branch and the user-specific one.
			Assert.Contains("switched off", Logged);

			save.Fire();
			PlayerLoop.Step();
			// After the reload the dark state comes back from the save without anything being
			// fired.
			Load("House", build);
			PlayerLoop.Step();
			Assert.False(lamp.enabled);
			Assert.Equal(1, floor.lightmapIndex);
			Assert.Same(night, LightmapSettings.lightProbes);
			Assert.Equal(0f, face.sharedMaterial.GetFloat("_HighlightIntensity0"));

			flick.Fire();
			PlayerLoop.Step();
			Assert.True(lamp.enabled);
			Assert.Equal(0, floor.lightmapIndex);
			Assert.Same(day, LightmapSettings.lightProbes);
			Assert.Equal(1f, face.sharedMaterial.GetFloat("_HighlightIntensity0"));
			// Flicking again returns everything to the defaults and logs the lit branch.
			Assert.Contains("lit", Logged);
		}

		[Fact]
		public void AReverbZoneSetsTheCameraFilterWhileTheCameraIsInItAndRestoresThePreviousPresetOnLeaving()
		{
			AudioReverbFilter filter = null;
			Load("Reverb", () =>
			{
				var cameras = Add<CameraManager>("Cameras");
				// The camera manager is disabled and registered in the globals, so the filter it
				// owns can be found without the manager running.
				cameras.enabled = false;
				Add<GameSpecificGlobals>("Globals").m_cameraManager = cameras;
				var camera = AddCamera();
				camera.transform.parent = cameras.transform;
				filter = camera.gameObject.AddComponent<AudioReverbFilter>();
				filter.reverbPreset = AudioReverbPreset.Room;
				var ears = Add<BoxCollider>("Ears");
				// The tagged collider with a rigidbody follows the camera, so trigger events
				// follow the camera as it moves.
				ears.tag = "MainCameraAudio";
				ears.gameObject.AddComponent<Rigidbody>();
				ears.transform.parent = camera.transform;
				ears.transform.localPosition = Vector3.zero;
				foreach (var zone in new[] { new { Name = "Bathroom", X = 10f, Preset = AudioReverbPreset.Bathroom }, new { Name = "Cellar", X = 20f, Preset = AudioReverbPreset.User } })
				{
					var volume = Add<BoxCollider>(zone.Name);
					volume.isTrigger = true;
					// Zones are 4 units wide at x = 10 and x = 20, so a camera at x = 0 is outside
					// both.
					volume.size = Vector3.one * 4f;
					volume.transform.position = new Vector3(zone.X, 0f, -10f);
					var settings = volume.gameObject.AddComponent<AudioReverbFilter>();
					settings.reverbPreset = zone.Preset;
					settings.roomHF = -800f;
					volume.gameObject.AddComponent<TimsReverbZone>().SetField("m_reverbFilter", settings);
				}
				// An untagged rigidbody already sits in the bathroom zone, and the preset is still
				// Room at the first check, so only the tagged collider is expected to count.
				Add<BoxCollider>("Ball").gameObject.AddComponent<Rigidbody>().transform.position = new Vector3(10f, 0f, -10f);
			});
			var camera = Camera.main.transform;
			Assert.Equal(AudioReverbPreset.Room, filter.reverbPreset);

			camera.position = new Vector3(10f, 0f, -10f);
			PlayerLoop.Step();
			Assert.Equal(AudioReverbPreset.Bathroom, filter.reverbPreset);
			// With the Bathroom preset the zone's roomHF of -800 does not carry over, but with
			// User it does, so custom values are expected only with User.
			Assert.Equal(0f, filter.roomHF);
			camera.position = new Vector3(0f, 0f, -10f);
			PlayerLoop.Step();
			// Leaving a zone restores the preset that was set before entering it.
			Assert.Equal(AudioReverbPreset.Room, filter.reverbPreset);

			camera.position = new Vector3(20f, 0f, -10f);
			PlayerLoop.Step();
			Assert.Equal(AudioReverbPreset.User, filter.reverbPreset);
			Assert.Equal(-800f, filter.roomHF);
			camera.position = new Vector3(0f, 0f, -10f);
			PlayerLoop.Step();
			Assert.Equal(AudioReverbPreset.Room, filter.reverbPreset);
		}

		[Fact]
		public void FabricPrefabsLoadAndUnloadOnceTheAudioIsIdleAndTheLastAudioStateIsReplayedOnLoad()
		{
			ManualInteraction load = null, rain = null, save = null;
			Action build = () =>
			{
				load = Add<ManualInteraction>("LoadAudio");
				// Binds the Rain prefab loaded from Audio/Weather under Street; the expected log
				// names it Street_Rain from Audio/Weather/Rain.
				Add<FabricPrefabLoaderReaction>("Audio").SetField("m_trigger", load).SetField("m_RequiredPrefabs",
					Structs<FabricPrefabLoaderReaction>("HierarchyResourceBinding",
						new object[] { "PrefabName", "Rain", "ResourceLocation", "Audio/Weather", "HierarchyLocation", "Street" }));
				rain = Add<ManualInteraction>("RainStarts");
				var rainOn = Add<FabricEventsReaction>("Rain").SetField("m_trigger", rain).SetField("m_events", new[] { "Weather/Rain" });
				var rainBack = Add<FabricEventsReaction>("RainBack").SetField("m_events", new[] { "Weather/RainResume" });
				var calm = Add<FabricEventsReaction>("Calm").SetField("m_events", new[] { "Weather/Calm" });
				var calmBack = Add<FabricEventsReaction>("CalmBack").SetField("m_events", new[] { "Weather/CalmResume" });
				var loaded = Add<SceneLoadedInteraction>("Loaded");
				// Two states, calm and rain, each pair the reaction that enters the state with the
				// reaction that resumes it; on scene load only the last state entered is resumed.
				Add<FabricEventsState>("AudioState").SetField("m_trigger", loaded).SetField("m_StateGroup", Structs<FabricEventsState>("State",
					new object[] { "Trigger", calm, "Restore", calmBack }, new object[] { "Trigger", rainOn, "Restore", rainBack }));
				save = Add<ManualInteraction>("Save");
				Add<SaveCaptureReaction>("Saver").SetField("m_trigger", save);
			};
			BootSaveSlots(() =>
			{
				// The Fabric objects are created by the boot lambda instead of the reloaded scene,
				// so they exist before the Street scene loads.
				var fabric = Add<FabricManager>("Fabric").gameObject;
				fabric.AddComponent<FabricPrefabUnloader>();
				fabric.AddComponent<EventManager>();
			});
			Load("Street", build);
			load.Fire();
			rain.Fire();
			save.Fire();
			PlayerLoop.Step();
			Assert.Contains("Fabric: loaded Street_Rain from Audio/Weather/Rain", Logged);
			Assert.DoesNotContain("Fabric: Weather/RainResume", Logged);
			// A pooled source still holding a clip under the Fabric manager stands for audio that
			// is still playing.
			var playing = Add<AudioSource>("Pooled source");
			playing.transform.parent = FabricManager.Instance.transform;
			playing.clip = new AudioClip();

			Load("Street", build);
			PlayerLoop.Step();
			Assert.Contains("Fabric: Weather/RainResume", Logged);
			Assert.DoesNotContain("Fabric: Weather/CalmResume", Logged);
			// The old prefab is expected to stay loaded while that source has a clip, and to
			// unload on the next step once the clip is cleared.
			Assert.DoesNotContain("Fabric: unloaded Street_Rain", Logged);
			playing.clip = null;
			PlayerLoop.Step();
			Assert.Contains("Fabric: unloaded Street_Rain", Logged);
			Assert.Empty(Errors);
		}
	}
}
