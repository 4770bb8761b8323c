/*
 * Checks the boot flow and the moves between game areas. The first test loads the LoadSystem scene
 * while a Services.GameServer is up, and waits for the front end, the version label, the service
 * count and the splash's minimum time. The others build GameArea chains linked by NextArea and
 * drive GameAreaManager and LoadSceneReaction. They assert which scene ends up loaded, the error
 * logged when no area follows, and the completed scene recorded in the save slot.
 */
using System.Linq;
using Belviro.Core;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void TheSplashWaitsForTheServicesAndTheSettingsTimeThenLoadsTheFrontEnd()
		{
			// The using declaration keeps the server up for the whole method and disposes of it
			// when the test returns.
			using var services = new Services.GameServer();
			Scenes.Register();
			Application.LoadLevel(Scenes.LoadSystem);
			// According to PlayerLoop.Step, a pending scene load runs at the end of a frame, so
			// one step is needed before the Version label exists; Single throws unless exactly one
			// label has that name.
			PlayerLoop.Step();
			var version = Object.FindObjectsOfType<UILabel>().Single(label => label.name == "Version");

			Assert.True(Until(() => Application.loadedLevelName == Scenes.FrontEnd));

			// The services may be ready sooner, but the splash must still hold for at least 3 s of
			// game time before the front end loads.
			Assert.True(Time.time >= 3f, "left the splash before the settings' minimum time");
			Assert.Equal("v1.0.0", version.text);
			// The boot is expected to register exactly 18 services, and all of them must be ready.
			Assert.Equal(18, SingletonManager.GetTotalNumberOfServices());
			Assert.True(SingletonManager.AllServicesReady());
			Assert.Empty(Errors);
		}

		[Fact]
		public void GameAreaManagerGoesToTheAreaAskedForOrElseTheNextOne()
		{
			// The chain is Boot -> Level -> LevelComplete; only the NextArea links decide where a
			// null exit goes.
			var complete = new GameArea { Name = "LevelComplete" };
			var level = new GameArea { Name = "Level", NextArea = complete };
			var boot = new GameArea { Name = "Boot", NextArea = level };
			// Empty builders are registered under the area names so that loading them succeeds.
			Application.Scenes["Level"] = () => { };
			Application.Scenes["LevelComplete"] = () => { };
			Load("Boot", () => Add<GameAreaManager>("GameAreaManager").SetField("m_gameAreas", new[] { boot, level, complete }));
			var manager = SingletonManager.Get<GameAreaManager>();

			// With an explicit area the manager goes there; with null it follows the current
			// area's NextArea, so from Level it goes to LevelComplete.
			manager.ExitScreen(level);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Level", 5f));

			manager.ExitScreen(null);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "LevelComplete", 5f));
			// After two scene loads the same manager instance is still registered, so it outlives
			// the loads.
			Assert.Same(manager, SingletonManager.Get<GameAreaManager>());
		}

		[Fact]
		public void ExitingTheLastAreaLogsAnErrorAndStays()
		{
			// Only has no NextArea, so a null exit has nowhere to go.
			var only = new GameArea { Name = "Only" };
			Load("Only", () => Add<GameAreaManager>("GameAreaManager").SetField("m_gameAreas", new[] { only }));

			GameAreaManager.Exit(null);
			// One second gives any load time to happen, so the unchanged scene name shows that no
			// load was made.
			PlayerLoop.Run(1f);

			Assert.Equal("Only", Application.loadedLevelName);
			Assert.Contains("GameAreaManager : ExitScreen: nextArea == null", Errors);
		}

		[Fact]
		public void LoadSceneReactionMarksTheSceneCompletedInTheSaveSlotAndLeaves()
		{
			// Level's NextArea is Next, and the reaction is expected to take the player there.
			var next = new GameArea { Name = "Next" };
			var level = new GameArea { Name = "Level", NextArea = next };
			Application.Scenes["Next"] = () => { };
			// The manager is built in the BootSaveSlots setup rather than in the Level scene, and
			// it is still there after Level loads.
			BootSaveSlots(() =>
			{
				Add<GameAreaManager>("GameAreaManager").SetField("m_gameAreas", new[] { level, next });
			});
			ManualInteraction finished = null;
			Load("Level", () =>
			{
				finished = Add<ManualInteraction>("Finished");
				// With m_completesAchievement set, leaving Level must add "Level" to the current
				// slot's completed scenes.
				finished.gameObject.AddComponent<LoadSceneReaction>().SetField("m_trigger", finished).SetField("m_completesAchievement", true);
			});

			finished.Fire();

			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Next", 5f));
			Assert.Contains("Level", SingletonManager.Get<GameDataStoreManager>().CurrentSlot.Data.m_completedScenes);
		}

		[Fact]
		public void LoadSceneReactionWithoutAGameAreaManagerReturnsToTheBootScene()
		{
			// This Level scene has no GameAreaManager, so the reaction is expected to fall back to
			// LoadSystem; that name gets an empty builder so the load can happen.
			Application.Scenes["LoadSystem"] = () => { };
			ManualInteraction quit = null;
			Load("Level", () =>
			{
				quit = Add<ManualInteraction>("Quit");
				quit.gameObject.AddComponent<LoadSceneReaction>().SetField("m_trigger", quit);
			});

			quit.Fire();

			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "LoadSystem", 5f));
		}
	}
}
