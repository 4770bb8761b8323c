using Belviro.Core;
using Belviro.SceneCapture;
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

			Assert.Single(Logged.FindAll(line => line == "opened"));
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

			LoadLevel(null);
			m_open.Fire();
			PlayerLoop.Run(0.5f);

			var slot = SingletonManager.Get<GameDataStoreManager>().CurrentSlot;
			Assert.True(slot.Data.m_sceneCaptures.ContainsKey("Level"));
		}
	}
}
