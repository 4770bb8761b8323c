/*
 * Drives puzzle parts and a lock with simulated input in scenes built inside Load, then checks
 * values, transforms and the console lines in Logged. AddPart chains a Dragger, a drag
 * interpretation, an optional filter, a Movable and an output that moves the part's transform,
 * with one transform serving as both axis or pivot. Print and Reactions hang printing reactions
 * under objects, so the order in which reactions ran can be read back from Logged.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class InventoryPuzzleTests : GameTest
	{
		/// <summary>
		/// Turns a point on the z = 0 plane into screen coordinates through Camera.main, so it
		/// needs the loaded scene's camera.
		/// </summary>
		private static Vector2 At(float x, float y)
		{
			return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
		}

		/// <summary>
		/// Drags the mouse from one scene point to another in ten frames and lets go.
		/// </summary>
		private static void Drag(Vector2 from, Vector2 to)
		{
			// Presses at the start, then moves in ten even steps; step 10 gives a factor of 1, so
			// the last move already reaches the target before the release.
			Mouse(from, true);
			for (int step = 1; step <= 10; step++)
			{
				Mouse(from + (to - from) * (step / 10f), true);
			}
			Mouse(to, false);
		}

		/// <summary>
		/// The printed text doubles as the object's name, and the tests compare these texts in
		/// Logged.
		/// </summary>
		private static Reaction Print(GameObject parent, string text)
		{
			var print = new GameObject(text).AddComponent<PrintToConsoleReaction>().SetField("m_text", text);
			print.transform.parent = parent.transform;
			return print;
		}

		/// <summary>
		/// Starts the compound with one printing child; callers may parent more reactions under it,
		/// as the slider's prize reveal is.
		/// </summary>
		private static CompoundReaction Reactions(GameObject parent, string text)
		{
			var compound = new GameObject(text + " reactions").AddComponent<CompoundReaction>();
			compound.transform.parent = parent.transform;
			Print(compound.gameObject, text);
			return compound;
		}

		/// <summary>
		/// A dragged part: its Dragger, the interpretation and the Movable it drives, and the output that moves the part.
		/// </summary>
		private static Movable AddPart<TInput, TOutput>(GameObject part, Transform axis, float max, System.Func<TInput, LinearInput> filter)
			where TInput : DragInterpretation where TOutput : LinearOutput
		{
			var dragger = part.AddComponent<Dragger>().SetField("m_planeChoice", Dragger.PlaneChoice.CAMERA_SPACE);
			var logic = new GameObject(part.name + " Movable Logic");
			// One transform sets both how the drag is read and how the part moves: m_slideAxis for
			// the slide types, m_pivot for the turn types.
			var input = logic.AddComponent<TInput>().SetField("m_dragger", dragger)
				.SetField(typeof(TInput) == typeof(InterpretDragAsSlide) ? "m_slideAxis" : "m_pivot", axis);
			var movable = logic.AddComponent<Movable>().SetField("m_max", max);
			// The Movable reads whatever filter returns: the dial passes the interpretation
			// through unchanged, the slider wraps it in a snap filter.
			movable.SetField("m_input", filter(input));
			logic.AddComponent<TOutput>().SetField("m_movable", movable).SetField("m_target", part.transform)
				.SetField(typeof(TOutput) == typeof(OutputAsSlide) ? "m_slideAxis" : "m_pivot", axis);
			return movable;
		}

		[Fact]
		public void DraggingAPuzzlePartSlidesOrTurnsItWithinItsLimitsSnapsAndRunsItsReactions()
		{
			GameObject slider = null, dial = null, prize = null;
			Movable slide = null, turn = null;
			ScalarProperty position = null;
			ManualInteraction retuneFilter = null, retuneMovable = null;
			Load("Puzzle", () =>
			{
				AddCamera();
				slider = AddTarget("Slider", -3f, -2f);
				var axis = new GameObject("Slide Axis").transform;
				PositionSnapInputFilter snap = null;
				slide = AddPart<InterpretDragAsSlide, OutputAsSlide>(slider, axis, 2f, input =>
				{
					snap = input.gameObject.AddComponent<PositionSnapInputFilter>().SetField("m_numSnapPositions", 3);
					snap.m_input = input;
					return snap;
				});
				// The snap filter is made in the callback before the Movable exists, so its
				// Movable can only be set once AddPart returns.
				snap.SetField("m_movable", slide);

				var driver = slide.gameObject.AddComponent<MovableReactionDriver>();
				driver.m_movable = slide;
				driver.m_positionProperty = position = driver.gameObject.AddComponent<ScalarProperty>();
				driver.m_opened = Reactions(driver.gameObject, "opened");
				prize = new GameObject("Prize");
				prize.SetActive(false);
				new GameObject("Reveal").AddComponent<ActivateGameobjectReaction>().SetField("m_object", prize)
					.transform.parent = driver.m_opened.transform;
				driver.m_closed = Reactions(driver.gameObject, "closed");
				driver.m_forwardsMovementStarted = Reactions(driver.gameObject, "forwards");
				driver.m_backwardsMovementStarted = Reactions(driver.gameObject, "backwards");
				driver.m_movementPeriodFinished = Reactions(driver.gameObject, "stopped");

				// With m_alwaysSnapTo 0, the test expects firing this to send the slider back to 0
				// and run the closed reactions.
				retuneFilter = Add<ManualInteraction>("Retune filter");
				retuneFilter.gameObject.AddComponent<MutateInputFilterReaction>().SetField("m_trigger", retuneFilter)
					.SetField("m_positionSnapFilter", snap).SetField("m_numSnapPositions", 3).SetField("m_alwaysSnapTo", 0);
				// Raises the maximum to 4 and eases the value to 3 over 0.5 s; a slider whose
				// value 0 sits at x = -3 then ends at x = 0.
				retuneMovable = Add<ManualInteraction>("Retune movable");
				retuneMovable.gameObject.AddComponent<MutateMovableReaction>().SetField("m_trigger", retuneMovable)
					.SetField("m_movable", slide).SetField("m_newMax", 4f).SetField("m_setValueTo", 3f).SetField("m_smoothTo", true)
					.SetField("m_timeToReachSetValue", 0.5f);

				dial = AddTarget("Dial", 3f, 0f);
				// The larger collider makes the press at (4, 0), one unit right of the dial's
				// centre, fall on the dial.
				dial.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 0f);
				var pivot = new GameObject("Pivot").transform;
				pivot.position = dial.transform.position;
				turn = AddPart<InterpretDragAsTurn, OutputAsTurn>(dial, pivot, 360f, input => input);
			});
			float reported = -1f;
			position.PropertyChanged += value => reported = value;

			// A 3-unit drag past a maximum of 2 clamps the value at 2, moving the slider from x =
			// -3 to -1 and running the opened reactions.
			Drag(At(-3f, -2f), At(0f, -2f));
			PlayerLoop.Run(0.5f);
			Assert.Equal(2f, slide.Value);
			Assert.Equal(-1f, slider.transform.position.x, 3);
			Assert.True(prize.activeSelf);
			Assert.Equal(2f, reported);

			// Dragging back 1.4 units leaves a raw value near 0.6, which the test expects to
			// settle at 1, putting the slider at x = -2.
			Drag(At(-1f, -2f), At(-2.4f, -2f));
			PlayerLoop.Run(0.5f);
			Assert.Equal(1f, slide.Value, 3);
			Assert.Equal(-2f, slider.transform.position.x, 3);
			Assert.Equal(new List<string> { "forwards", "opened", "stopped", "backwards", "forwards", "stopped" }, Logged);

			retuneFilter.Fire();
			PlayerLoop.Run(0.5f);
			Assert.Equal(0f, slide.Value, 3);
			Assert.Contains("closed", Logged);
			retuneMovable.Fire();
			PlayerLoop.Run(1f);
			Assert.Equal(3f, slide.Value, 1);
			Assert.Equal(0f, slider.transform.position.x, 1);

			// Moves along a unit circle around the pivot from 0° to 90° in 10° steps; a quarter
			// turn points the dial's right vector straight up.
			Mouse(At(4f, 0f), true);
			for (int degrees = 10; degrees <= 90; degrees += 10)
			{
				Mouse(At(3f + Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)), true);
			}
			Mouse(At(3f, 1f), false);
			Assert.Equal(90f, turn.Value, 0);
			Assert.Equal(1f, dial.transform.right.y, 2);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ALockOpensThroughItsUnlockInteractionRunningItsReactionsAndIgnoresRequestsWhileBusy()
		{
			GameObject padlock = null;
			ManualInteraction toggle = null;
			Lock theLock = null;
			Load("Lock", () =>
			{
				AddCamera();
				padlock = AddTarget("Padlock", 0f, 0f);
				toggle = Add<ManualInteraction>("Toggle");
				var unlocking = Reactions(padlock, "unlocking");
				var wait = new GameObject("Wait").AddComponent<TimeoutReaction>();
				wait.m_time = 1f;
				wait.transform.parent = unlocking.transform;
				theLock = padlock.AddComponent<Lock>().SetField("m_unlockInteraction", padlock.AddComponent<ClickInteraction>())
					.SetField("m_toggleInteraction", toggle).SetField("m_startToUnlockReaction", unlocking)
					.SetField("m_startToLockReaction", Print(padlock, "locking"));
			});
			int changes = 0;
			theLock.Changed += () => changes++;

			// The unlocking reaction waits 1 s: the toggle at 0.5 s comes while it runs and is
			// ignored, so the lock still reads locked at 0.7 s and open at 1.2 s.
			Click(padlock);
			PlayerLoop.Run(0.5f);
			toggle.Fire();
			PlayerLoop.Run(0.2f);
			Assert.True(theLock.IsLocked);
			PlayerLoop.Run(0.5f);
			Assert.False(theLock.IsLocked);
			Assert.Equal(1, changes);

			// Once unlocked, the toggle starts locking, and only one unlock and one lock should
			// have been logged.
			toggle.Fire();
			PlayerLoop.Run(0.2f);
			Assert.True(theLock.IsLocked);
			Assert.Equal(new List<string> { "unlocking", "locking" }, Logged);
		}
	}
}
