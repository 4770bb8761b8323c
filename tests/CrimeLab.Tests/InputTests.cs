/*
 * Drives the player loop with simulated mouse, touch and time, checking that interactions fire,
 * cancel and report progress through their events, that a switched-on interaction returns with a
 * reloaded level, and that touches reach the gesture manager's recognizers. Each test builds a
 * scene with Load, then feeds Input one frame at a time with Mouse, SetTouch and EndTouch,
 * PlayerLoop.Step and PlayerLoop.Run. It then compares Logged, filled by PrintToConsoleReactions,
 * with the expected lines in order.
 */
using System.Collections.Generic;
using Belviro.Core;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class InputTests : GameTest
	{
		/// <summary>
		/// An object with the interaction, and a reaction that logs the text when it fires.
		/// </summary>
		private static T AddInteraction<T>(string name, float x, string text) where T : Interaction
		{
			// With the camera 10 units back on the axis, targets on the y = 0 line at different x
			// land at separate screen points.
			var target = AddTarget(name, x, 0f);
			var interaction = target.AddComponent<T>();
			// The reaction's private m_trigger ties it to this interaction, so its text reaches
			// Logged only when that interaction fires; the order of Logged is the order of firing.
			target.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", interaction).SetField("m_text", text);
			return interaction;
		}

		[Fact]
		public void AClickTapPressHoldAndDragEachFireTheirInteractionAndEmptySpaceFiresNothing()
		{
			// Targets sit 3 units apart, from -6 to 6, so a pointer on one hits no other.
			GameObject click = null, tap = null, press = null, hold = null, drag = null;
			Load("Input", () =>
			{
				AddCamera();
				click = AddInteraction<ClickInteraction>("Click", -6f, "clicked").gameObject;
				tap = AddInteraction<TapInteraction>("Tap", -3f, "tapped").gameObject;
				press = AddInteraction<PressInteraction>("Press", 0f, "released").SetField("m_fireOnRelease", true).gameObject;
				hold = AddInteraction<HoldInteraction>("Hold", 3f, "held").gameObject;
				drag = AddInteraction<DragPixelInteraction>("Drag", 6f, "dragged").gameObject;
			});

			// A press and release at (5, 5), near the screen corner, hits no collider, so nothing
			// may be logged.
			Mouse(new Vector2(5f, 5f), true);
			Mouse(new Vector2(5f, 5f), false);
			Assert.Empty(Logged);

			Click(click);
			// The tap uses a touch, down for one frame and ended the next, rather than the mouse.
			Input.SetTouch(0, ScreenPointOf(tap));
			PlayerLoop.Step();
			Input.EndTouch(0);
			PlayerLoop.Step();
			Mouse(ScreenPointOf(press), true);
			Assert.DoesNotContain("released", Logged);
			Mouse(ScreenPointOf(press), false);
			Mouse(ScreenPointOf(hold), true);
			// The button stays down for 1.2 seconds of player time, which the test expects to be
			// long enough for the hold's default time.
			PlayerLoop.Run(1.2f);
			Mouse(ScreenPointOf(hold), false);
			var from = ScreenPointOf(drag);
			Mouse(from, true);
			// Ten moves of 3% of the screen width each carry the drag 30% across before the
			// release at that end point.
			for (int step = 1; step <= 10; step++)
			{
				Mouse(from + new Vector2(step * 0.03f * Screen.width, 0f), true);
			}
			Mouse(from + new Vector2(0.3f * Screen.width, 0f), false);
			PlayerLoop.Step();

			// One line per gesture, in the order they were made, means each interaction fired
			// exactly once.
			Assert.Equal(new List<string> { "clicked", "tapped", "released", "held", "dragged" }, Logged);
		}

		[Fact]
		public void ASwitchedOffInteractionDoesNotFireAndItsStateIsRestoredWithTheScene()
		{
			ManualInteraction unlock = null;
			GameObject door = null;
			ClickInteraction gate = null;
			// The builder is kept because the level is loaded twice, and each run reassigns door,
			// gate and unlock to the new scene's objects.
			System.Action build = () =>
			{
				AddCamera();
				door = AddInteraction<ClickInteraction>("Door", 0f, "opened").gameObject;
				gate = AddInteraction<ClickInteraction>("Gate", 3f, "gate opened");
				unlock = Add<ManualInteraction>("Unlock");
				var toggle = Add<ToggleInteractionReaction>("Toggle").SetField("m_trigger", unlock).SetField("m_setOn", true)
					.SetField("m_gameObjectsWithInteractions", new[] { door });
				Add<SaveCaptureReaction>("Save").SetField("m_triggerReaction", toggle);
			};
			// The save slots must be booted before the level whose SaveCaptureReaction is built
			// below.
			BootSaveSlots();
			Load("Level", build);

			// Nothing logged here shows the door's interaction starts switched off.
			Click(door);
			Assert.Empty(Logged);
			unlock.Fire();
			PlayerLoop.Run(0.5f);
			Click(door);
			Assert.Equal(new List<string> { "opened" }, Logged);

			// The reloaded door fires with no new Fire call, so its switched-on state has to come
			// back with the scene.
			Load("Level", build);
			Click(door);
			// Turning CanInteract off from code stops the gate's click, so only the door adds a
			// line.
			gate.CanInteract = false;
			Click(gate.gameObject);
			Assert.Equal(new List<string> { "opened", "opened" }, Logged);
		}

		[Fact]
		public void AHoldReportsItsProgressAndReleasingEarlyCancelsIt()
		{
			HoldInteraction hold = null;
			Load("Hold", () =>
			{
				AddCamera();
				hold = AddInteraction<HoldInteraction>("Hold", 0f, "held").SetField("m_time", 1f);
			});
			var progress = new List<float>();
			int started = 0, cancelled = 0;
			hold.Interacting += progress.Add;
			hold.StartedInteracting += () => started++;
			hold.CancelledInteracting += () => cancelled++;

			Mouse(ScreenPointOf(hold.gameObject), true);
			PlayerLoop.Run(0.5f);
			Mouse(ScreenPointOf(hold.gameObject), false);

			Assert.Equal(1, started);
			Assert.Equal(1, cancelled);
			// With m_time at 1 second and the button held 0.5 seconds, the last reported fraction
			// is near 0.5.
			Assert.InRange(progress[progress.Count - 1], 0.4f, 0.6f);
			// Every reported progress value is above zero.
			Assert.Equal(progress, progress.FindAll(value => value > 0f));
			Assert.Empty(Logged);

			Mouse(ScreenPointOf(hold.gameObject), true);
			// 1.1 seconds passes the 1-second m_time, so the hold fires and no second cancel is
			// counted.
			PlayerLoop.Run(1.1f);
			Mouse(ScreenPointOf(hold.gameObject), false);
			Assert.Equal(new List<string> { "held" }, Logged);
			Assert.Equal(1, cancelled);
		}

		[Fact]
		public void APressReportsItsReleaseAlsoWhenItDoesNotFireOnRelease()
		{
			PressInteraction press = null;
			Load("Press", () =>
			{
				AddCamera();
				press = AddInteraction<PressInteraction>("Press", 0f, "fired");
			});
			var released = new List<bool>();
			// Without m_fireOnRelease the click still raises Released with true, yet logs no
			// "fired".
			press.Released += released.Add;

			Click(press.gameObject);

			Assert.Equal(new List<bool> { true }, released);
			Assert.Empty(Logged);
		}

		[Fact]
		public void AFinishedTweenFiresItsInteractionAndPressingAPanelDimsIt()
		{
			UIPanel panel = null;
			GameObject button = null;
			Load("UI", () =>
			{
				AddCamera();
				var fade = Add<UIPanel>("Fade").gameObject.AddComponent<TweenAlpha>();
				fade.from = 1f;
				fade.to = 0f;
				fade.duration = 0.5f;
				// The interaction watches the 0.5-second fade, so the 1-second run below lets it
				// finish and print "faded" once.
				var finished = fade.gameObject.AddComponent<NGUITweenFinishedInteraction>().SetField("m_tween", fade);
				fade.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", finished).SetField("m_text", "faded");
				panel = Add<UIPanel>("Panel");
				button = AddTarget("Button", 0f, 0f);
				button.AddComponent<DimAlphaOnDrag>().SetField("m_panel", panel);
			});

			PlayerLoop.Run(1f);
			Assert.Equal(new List<string> { "faded" }, Logged);

			Mouse(ScreenPointOf(button), true);
			PlayerLoop.Run(0.5f);
			// While the button is held, the panel is expected to settle at alpha 0.6, and to
			// return to 1 after release.
			Assert.Equal(0.6f, panel.alpha, 3);
			Mouse(ScreenPointOf(button), false);
			PlayerLoop.Run(0.5f);
			Assert.Equal(1f, panel.alpha, 3);
		}

		[Fact]
		public void PinchTapAndDragGesturesFromTheTouchesReachTheGestureManagersListeners()
		{
			Load("Gestures", () =>
			{
				AddCamera();
				AddGestures().AddComponent<InvDrag>();
			});
			var manager = SingletonManager.Get<GestureManager>();
			var deltas = new List<float>();
			var phases = new List<ContinuousGesturePhase>();
			int taps = 0;
			// A minimum distance of 1 lets the pinch start on the first small change in the
			// fingers' gap.
			manager._pinchRecognizer.MinDistance = 1;
			manager._pinchRecognizer.OnGesture += gesture => { deltas.Add(gesture.Delta); phases.Add(gesture.Phase); };
			manager._tapRecognizer.OnGesture += gesture => taps++;

			// One touch down for a frame and then ended counts as the single tap.
			Input.SetTouch(0, new Vector2(300f, 300f));
			PlayerLoop.Step();
			Input.EndTouch(0);
			PlayerLoop.Step();
			// Each frame moves both fingers 20 px inward: step 0 is 300 and 700 (gap 400), step 4
			// is 380 and 620 (gap 240).
			for (int step = 0; step < 5; step++)
			{
				Input.SetTouch(0, new Vector2(300f + step * 20f, 300f));
				Input.SetTouch(1, new Vector2(700f - step * 20f, 300f));
				PlayerLoop.Step();
			}
			Input.EndTouch(0);
			Input.EndTouch(1);
			PlayerLoop.Step();
			// One finger moving 20 px a frame after the pinch is a drag, which InvDrag is expected
			// to log as "DRAGGING".
			for (int step = 0; step < 5; step++)
			{
				Input.SetTouch(0, new Vector2(300f + step * 20f, 300f));
				PlayerLoop.Step();
			}

			Assert.Equal(1, taps);
			Assert.Equal(ContinuousGesturePhase.Started, phases[0]);
			Assert.True(deltas[0] < 0f, "closing the fingers is a pinch out");
			Assert.Equal(ContinuousGesturePhase.Ended, phases[phases.Count - 1]);
			Assert.Contains("DRAGGING", Logged);
		}
	}
}
