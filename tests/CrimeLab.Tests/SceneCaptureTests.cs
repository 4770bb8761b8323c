/*
 * Checks that scene captures saved into the current slot are restored when a scene loads again.
 * The constructor boots save slots for each test. LoadLevel builds a level where Open prints once
 * and a save follows that print, or follows another given reaction. The tests reload the same
 * scene name and then check the log, reaction state, or the slot's captures.
 */
using System;
using System.Reflection;
using Belviro.Core;
using Belviro.SceneCapture;
using Fabric;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class SceneCaptureTests : GameTest
	{
		private ManualInteraction m_open;
		private PrintToConsoleReaction m_opened;

		/// <summary>
		/// A level where opening something happens once and is then saved.
		/// </summary>
		private void LoadLevel(Reaction beforeSave)
		{
			Load("Level", () =>
			{
				m_open = Add<ManualInteraction>("Open");
				m_opened = Add<PrintToConsoleReaction>("Opened").SetField("m_trigger", m_open).SetField("m_reactOnce", true)
					.SetField("m_text", "opened");
				// The save follows Opened unless another reaction is given.
				Add<SaveCaptureReaction>("Save").SetField("m_triggerReaction", beforeSave ?? m_opened);
			});
		}

		public SceneCaptureTests()
		{
			BootSaveSlots();
		}

		[Fact]
		public void ACompletedReactionStaysCompletedWhenTheSceneLoadsAgain()
		{
			bool loaded = false;
			SceneCapture.SceneLoaded += () => loaded = true;
			LoadLevel(null);
			Assert.True(loaded, "SceneLoaded is raised for a new game too");
			m_open.Fire();
			PlayerLoop.Run(0.5f);

			loaded = false;
			LoadLevel(null);
			Assert.True(loaded);
			Assert.True(m_opened.isCompleted);
			m_open.Fire();
			PlayerLoop.Run(0.5f);

			// Opened comes back as completed and reacts only once, so its text is logged just once
			// across both visits.
			Assert.Single(Logged.FindAll(line => line == "opened"));
		}

		[Fact]
		public void AReferenceIsRestoredToItsOwnObjectAmongOthersOfTheSamePath()
		{
			ManualInteraction storm = null, save = null;
			Action build = () =>
			{
				Add<EventManager>("Audio");
				var state = Add<FabricEventsState>("Weather").SetField("m_trigger", Add<SceneLoadedInteraction>("Loaded"));
				storm = Add<ManualInteraction>("Storm");
				// The state and both sounds share the path Weather, so the saved reference has to
				// come back to the rain sound among them.
				var calm = Sound("Weather", "Calm");
				var rain = Sound("Weather", "Rain").SetField("m_trigger", storm);
				// Entries are given as trigger then restore: Calm with CalmResume, Rain with
				// RainResume.
				state.SetField("m_StateGroup", States(calm, Sound("CalmBack", "CalmResume"), rain, Sound("RainBack", "RainResume")));
				save = Add<ManualInteraction>("Save");
				Add<SaveCaptureReaction>("Saver").SetField("m_trigger", save);
			};
			Load("Street", build);
			storm.Fire();
			save.Fire();
			PlayerLoop.Step();

			Load("Street", build);
			PlayerLoop.Step();
			Assert.Contains("Fabric: RainResume", Logged);
			Assert.DoesNotContain("Fabric: CalmResume", Logged);
		}

		private static FabricEventsReaction Sound(string name, string audioEvent)
		{
			return Add<FabricEventsReaction>(name).SetField("m_events", new[] { audioEvent });
		}

		/// <summary>
		/// An audio state's list: on load it replays the restore that follows the trigger that fired last.
		/// </summary>
		private static Array States(params FabricEventsReaction[] triggerThenRestore)
		{
			// State is a private nested type, so it is built by reflection. Each pair of arguments
			// fills one item, and halving drops an odd last argument; for example, 5 arguments
			// give 2 items.
			var type = typeof(FabricEventsState).GetNestedType("State", BindingFlags.NonPublic);
			var states = Array.CreateInstance(type, triggerThenRestore.Length / 2);
			for (int i = 0; i < states.Length; ++i)
			{
				object state = Activator.CreateInstance(type);
				type.GetField("Trigger").SetValue(state, triggerThenRestore[2 * i]);
				type.GetField("Restore").SetValue(state, triggerThenRestore[2 * i + 1]);
				states.SetValue(state, i);
			}
			return states;
		}

		[Fact]
		public void ASaveAskedForDuringASequenceWaitsForTheSequenceToEnd()
		{
			ManualInteraction trigger = null;
			Reaction save = null;
			Load("Level", () =>
			{
				trigger = Add<ManualInteraction>("Trigger");
				save = Add<SaveCaptureReaction>("Save");
				var wait = Add<TimeoutReaction>("Wait");
				wait.m_time = 1f;
				Add<SequenceReaction>("Sequence").SetField("m_trigger", trigger).SetField("m_reactionSequence", new Reaction[] { save, wait });
			});
			trigger.Fire();
			var slot = SingletonManager.Get<GameDataStoreManager>().CurrentSlot;

			Assert.True(PlayerLoop.RunUntil(() => save.isCompleted, 1f));
			// The save completes within a second, but its capture is written only after the
			// one-second wait behind it in the sequence has ended.
			Assert.False(slot.Data.m_sceneCaptures.ContainsKey("Level"));

			PlayerLoop.Run(1.5f);
			Assert.True(slot.Data.m_sceneCaptures.ContainsKey("Level"));
		}

		[Fact]
		public void ADelayLeftRunningInASceneThatIsLeftDoesNotHoldSavesInTheNext()
		{
			ManualInteraction trigger = null;
			Load("Level", () =>
			{
				trigger = Add<ManualInteraction>("Trigger");
				var wait = Add<TimeoutReaction>("Wait");
				wait.m_time = 60f;
				Add<SequenceReaction>("Sequence").SetField("m_trigger", trigger).SetField("m_reactionSequence", new Reaction[] { wait });
			});
			trigger.Fire();
			PlayerLoop.Step();

			// The same scene name is loaded again while the 60-second wait is still running, and
			// the save after Open is still written.
			LoadLevel(null);
			m_open.Fire();
			PlayerLoop.Run(0.5f);

			var slot = SingletonManager.Get<GameDataStoreManager>().CurrentSlot;
			Assert.True(slot.Data.m_sceneCaptures.ContainsKey("Level"));
		}
	}
}
