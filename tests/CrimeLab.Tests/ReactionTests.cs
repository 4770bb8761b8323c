/*
 * Checks how reactions follow their triggers and each other. LoadReactions builds a manual trigger
 * that starts a half-second TimeoutReaction, with one print following the wait's start and another
 * following its completion. The tests fire the trigger and run the player loop to see which texts
 * are logged, and when.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class ReactionTests : GameTest
	{
		private ManualInteraction m_trigger;
		private TimeoutReaction m_wait;

		/// <summary>
		/// Generic so that the concrete reaction type comes back for further SetField calls.
		/// </summary>
		private T Print<T>(T reaction, string text) where T : Reaction
		{
			return reaction.SetField("m_text", text);
		}

		private void LoadReactions(bool reactOnce)
		{
			Load("Reactions", () =>
			{
				m_trigger = Add<ManualInteraction>("Trigger");
				m_wait = Add<TimeoutReaction>("Wait").SetField("m_trigger", m_trigger).SetField("m_reactOnce", reactOnce);
				m_wait.m_time = 0.5f;
				Print(Add<PrintToConsoleReaction>("OnStart"), "wait started")
					.SetField("m_triggerReaction", m_wait).SetField("m_triggerReactionMoment", Reaction.Moment.START);
				// No moment is set here, and the first test shows this print runs only once the
				// wait completes.
				Print(Add<PrintToConsoleReaction>("OnCompletion"), "wait completed").SetField("m_triggerReaction", m_wait);
			});
		}

		[Fact]
		public void AReactionRunsOnItsTriggerAndStartsTheReactionsThatFollowItsStartOrCompletion()
		{
			LoadReactions(false);

			m_trigger.Fire();
			// One step shows the start print while the half-second wait is still running.
			PlayerLoop.Step();
			Assert.Contains("wait started", Logged);
			Assert.DoesNotContain("wait completed", Logged);

			Assert.True(PlayerLoop.RunUntil(() => Logged.Contains("wait completed"), 2f));
			Assert.True(m_wait.isCompleted);
		}

		[Fact]
		public void AReactOnceReactionRunsOnlyOnce()
		{
			LoadReactions(true);

			m_trigger.Fire();
			// Each one-second run outlasts the half-second wait, so a second reaction would have
			// logged both texts again.
			PlayerLoop.Run(1f);
			m_trigger.Fire();
			PlayerLoop.Run(1f);

			Assert.Equal(1, Logged.Count(line => line == "wait started"));
			Assert.Equal(1, Logged.Count(line => line == "wait completed"));
		}

		[Fact]
		public void ADisabledOrInactiveTriggerDoesNotFire()
		{
			LoadReactions(false);

			m_trigger.enabled = false;
			m_trigger.Fire();
			// The component is enabled again before the object is deactivated, so the second Fire
			// tests only the inactive object.
			m_trigger.enabled = true;
			m_trigger.gameObject.SetActive(false);
			m_trigger.Fire();
			PlayerLoop.Run(1f);

			Assert.DoesNotContain("wait started", Logged);
		}

		[Fact]
		public void ASequenceRunsItsReactionsInOrder()
		{
			SequenceReaction sequence = null;
			Load("Sequence", () =>
			{
				m_trigger = Add<ManualInteraction>("Trigger");
				var first = Print(Add<PrintToConsoleReaction>("First"), "first");
				var wait = Add<TimeoutReaction>("Wait");
				wait.m_time = 0.5f;
				var second = Print(Add<PrintToConsoleReaction>("Second"), "second");
				sequence = Add<SequenceReaction>("Sequence").SetField("m_trigger", m_trigger)
					.SetField("m_reactionSequence", new Reaction[] { first, wait, second });
			});

			m_trigger.Fire();
			PlayerLoop.Step();
			Assert.Contains("first", Logged);
			Assert.DoesNotContain("second", Logged);

			Assert.True(PlayerLoop.RunUntil(() => sequence.isCompleted && Logged.Contains("second"), 2f));
		}
	}
}
