/*
 * Checks smaller scripting pieces in scenes built in code: relaying and combined interactions,
 * compound reactions, feedback text, layer changes, fades, modal pipes and scene-loaded
 * interactions. Each test fires manual interactions, runs the player loop for set times, and reads
 * the log or object state. Print adds a print reaction with an optional trigger to an object, and
 * DisableRequests reads NavigationManager's private counter by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Belviro.Core;
using System.Linq;
using Belviro.SceneCapture;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class ScriptingTests : GameTest
	{
		private static PrintToConsoleReaction Print(GameObject go, Interaction trigger, string text)
		{
			// The trigger may be null for prints that are started another way, such as through a
			// set or a runtime identity.
			return go.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", trigger).SetField("m_text", text);
		}

		private static int DisableRequests(NavigationManager navigation)
		{
			return (int)typeof(NavigationManager).GetField("m_disableRequests", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(navigation);
		}

		[Fact]
		public void ProxyAndORInteractionsRelayOthersAndReactionsStartingOrCompletingFireInteractionsAndSets()
		{
			ManualInteraction first = null, second = null;
			Load("Relays", () =>
			{
				first = Add<ManualInteraction>("First");
				var or = Add<ORInteraction>("Either");
				second = Add<ManualInteraction>("Second");
				second.transform.parent = or.transform;
				// Either listens to First through its list and to Second as its child.
				or.SetField("m_interactions", new List<Interaction> { first });
				Print(or.gameObject, or, "either");
				// Proxy fires when Second does, and its print is the reaction that the started,
				// completed and set objects follow.
				var proxy = Add<ProxyInteraction>("Proxy").SetField("m_remoteInteraction", second);
				var relayed = Print(proxy.gameObject, proxy, "relayed");
				var started = Add<ReactionStarted>("Started").SetField("m_reaction", relayed);
				Print(started.gameObject, started, "relay started");
				var completed = Add<ReactionCompleted>("Completed").SetField("m_reaction", relayed);
				Print(completed.gameObject, completed, "relay completed");
				// The set's children A and B have no trigger of their own, so they print only
				// through the set, which follows the relayed print.
				var set = Add<MultiTrigger>("Set").SetField("m_Triggers", new List<Reaction> { relayed });
				Print(new GameObject("A"), null, "set a").transform.parent = set.transform;
				Print(new GameObject("B"), null, "set b").transform.parent = set.transform;
			});

			first.Fire();
			PlayerLoop.Run(0.2f);
			// First reaches only the OR interaction; xUnit's Single with a value checks that
			// exactly one logged line equals it.
			Assert.Single(Logged, "either");
			Assert.DoesNotContain("relayed", Logged);

			second.Fire();
			PlayerLoop.Run(0.2f);
			Assert.Equal(2, Logged.Count(line => line == "either"));
			// Second reaches both the OR interaction and the proxy, so "either" is now logged
			// twice and every relayed text once.
			Assert.All(new[] { "relayed", "relay started", "relay completed", "set a", "set b" }, text => Assert.Single(Logged, text));
		}

		[Fact]
		public void ACompoundReactionRunsItsChildrenTogetherAndCompletesWithTheLast()
		{
			ManualInteraction trigger = null;
			CompoundReaction compound = null;
			Load("Compound", () =>
			{
				trigger = Add<ManualInteraction>("Trigger");
				compound = Add<CompoundReaction>("Compound").SetField("m_trigger", trigger);
				var shortWait = Add<TimeoutReaction>("Short");
				shortWait.m_time = 0.2f;
				shortWait.transform.parent = compound.transform;
				var longWait = Add<TimeoutReaction>("Long");
				longWait.m_time = 1f;
				// Both waits are children of the compound, so they start together, and the
				// compound completes with the one-second wait.
				longWait.transform.parent = compound.transform;
				Add<PrintToConsoleReaction>("Done").SetField("m_triggerReaction", compound).SetField("m_text", "done");
			});

			trigger.Fire();
			PlayerLoop.Run(0.5f);
			// At 0.5 seconds the short wait is over but the long one is not, so nothing is logged
			// yet; by 1.5 seconds "done" is the only line.
			Assert.Empty(Logged);
			PlayerLoop.Run(1f);
			Assert.Equal(new List<string> { "done" }, Logged);
		}

		[Fact]
		public void ObjectInteractionFeedbackShowsACorrectOrIncorrectMessage()
		{
			ManualInteraction correct = null, incorrect = null;
			UILabel label = null;
			Load("Feedback", () =>
			{
				correct = Add<ManualInteraction>("Correct");
				incorrect = Add<ManualInteraction>("Incorrect");
				label = Add<UILabel>("Text");
				var show = Add<Show3DTextReaction>("Show").SetField("m_label", label);
				var feedback = new ObjectInteractionFeedback.TextFeedback
				{
					m_correctFeedback = new[] { "Yes!" },
					m_incorrectFeedback = new[] { "No." },
					m_3dTextFeedback = show,
				};
				Add<ObjectInteractionFeedback>("Feedback").SetField("m_correctInteraction", correct)
					.SetField("m_incorrectInteraction", incorrect).SetField("m_feedback", feedback);
			});

			incorrect.Fire();
			PlayerLoop.Step();
			// The incorrect text shows at once, and the label is hidden again within 2.5 seconds.
			Assert.Equal("No.", label.text);
			Assert.True(label.gameObject.activeSelf);
			PlayerLoop.Run(2.5f);
			Assert.False(label.gameObject.activeSelf);
			correct.Fire();
			PlayerLoop.Step();
			Assert.Equal("Yes!", label.text);
		}

		[Fact]
		public void PrintSetLayerLogOnDisabledAndTheFadeDoWhatTheirNamesSay()
		{
			// Layer 9 is named so that the layer reaction can find it by the name "Hidden".
			LayerMask.SetLayerName(9, "Hidden");
			ManualInteraction trigger = null;
			GameObject moved = null, watched = null;
			FadeInOut fade = null;
			Load("Small", () =>
			{
				trigger = Add<ManualInteraction>("Trigger");
				Print(trigger.gameObject, trigger, "printed");
				moved = new GameObject("Moved");
				trigger.gameObject.AddComponent<SetGameObjectLayerReaction>().SetField("m_trigger", trigger)
					.SetField("m_object", moved).SetField("m_newLayer", "Hidden");
				watched = Add<LogOnDisabled>("Watched").gameObject;
				fade = Add<FadeInOut>("Fade");
			});
			bool faded = false;
			fade._fadeOutComplete = () => faded = true;

			trigger.Fire();
			watched.SetActive(false);
			fade.FadeOut(0.5f);
			// The fade is asked for 0.5 seconds, yet the test expects its callback after 1.2
			// seconds and by 1.7.
			PlayerLoop.Run(1.2f);
			Assert.False(faded);
			PlayerLoop.Run(0.5f);

			Assert.Contains("printed", Logged);
			Assert.Equal(9, moved.layer);
			// The watched object logs once when it was enabled at load and once when it is
			// deactivated.
			Assert.Equal(new[] { "LogOnDisabled: OnEnable", "LogOnDisabled: OnDisable" }, Logged.Where(line => line.StartsWith("LogOnDisabled")));
			Assert.True(faded);
		}

		[Fact]
		public void AModalPipeShowsItsWidgetWhileItsReactionRunsThenRunsTheOutReaction()
		{
			var modal = new RuntimeIdentity();
			var inReaction = new RuntimeIdentity();
			var outReaction = new RuntimeIdentity();
			ManualInteraction trigger = null;
			UIWidget widget = null;
			Load("Modal", () =>
			{
				widget = Add<UIWidget>("Modal Blocker");
				// The widget claims the modal identity, the trigger's object (which carries the
				// wait) claims the in reaction, and the Done print claims the out reaction.
				widget.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", modal);
				trigger = Add<ManualInteraction>("Trigger");
				var wait = trigger.gameObject.AddComponent<TimeoutReaction>().SetField("m_trigger", trigger);
				wait.m_time = 0.5f;
				trigger.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", inReaction);
				var done = Print(new GameObject("Done"), null, "modal over");
				done.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", outReaction);
				Add<ModalReactionPipe>("Pipe").SetField("m_modalIser", modal).SetField("m_inReaction", inReaction)
					.SetField("m_outReaction", outReaction).SetField("m_outStopModalMoment", Reaction.Moment.COMPLETION);
			});
			Assert.False(widget.gameObject.activeSelf);

			trigger.Fire();
			PlayerLoop.Run(0.2f);
			// The blocker is shown while the half-second wait runs; once the wait completes, the
			// blocker hides and the out reaction prints.
			Assert.True(widget.gameObject.activeSelf);
			PlayerLoop.Run(0.5f);

			Assert.False(widget.gameObject.activeSelf);
			Assert.Contains("modal over", Logged);
		}

		[Fact]
		public void AModalPipeThatBarsPinchingDisablesNavigationEachTimeItsReactionRuns()
		{
			var modal = new RuntimeIdentity();
			var inReaction = new RuntimeIdentity();
			ManualInteraction trigger = null;
			NavigationManager navigation = null;
			Load("Modal", () =>
			{
				var holder = new GameObject("Navigation");
				// The navigation manager is put on an inactive object and handed to the game's
				// globals.
				holder.SetActive(false);
				navigation = holder.AddComponent<NavigationManager>();
				Add<GameSpecificGlobals>("Globals").m_navigationManager = navigation;
				Add<UIWidget>("Modal Blocker").gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", modal);
				trigger = Add<ManualInteraction>("Trigger");
				trigger.gameObject.AddComponent<TimeoutReaction>().SetField("m_trigger", trigger).m_time = 0.5f;
				trigger.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", inReaction);
				Add<ModalReactionPipe>("Pipe").SetField("m_modalIser", modal).SetField("m_inReaction", inReaction)
					.SetField("m_outReaction", new RuntimeIdentity()).SetField("m_AllowPinch", false);
			});

			// Two runs check that each run adds one disable request while its wait runs and
			// removes it afterwards, leaving 0.
			for (int run = 0; run < 2; run++)
			{
				trigger.Fire();
				PlayerLoop.Run(0.2f);
				Assert.Equal(1, DisableRequests(navigation));
				PlayerLoop.Run(0.5f);
				Assert.Equal(0, DisableRequests(navigation));
			}
		}

		[Fact]
		public void ASceneLoadedInteractionFiresOnLoadAndLetsGoOfTheEventWhenItsSceneIsLeft()
		{
			Action build = () =>
			{
				var loaded = Add<SceneLoadedInteraction>("Loaded");
				Print(loaded.gameObject, loaded, "loaded");
			};
			BootSaveSlots();
			Load("Level", build);
			// Each load prints "loaded" once, for two in all.
			Load("Level", build);
			PlayerLoop.Step();

			Assert.Equal(2, Logged.Count(line => line == "loaded"));
			// SceneLoaded is a private static delegate field, read here by reflection. A target
			// that is a SceneLoadedInteraction yet compares equal to null is a destroyed Unity
			// object, and none may still be subscribed.
			var handlers = ((Delegate)typeof(SceneCapture).GetField("SceneLoaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).GetInvocationList();
			Assert.DoesNotContain(handlers, handler => handler.Target is SceneLoadedInteraction && (SceneLoadedInteraction)handler.Target == null);
		}
	}
}
