/*
 * Plays, stops and samples one clip through reactions fired by manual interactions, all wired in a
 * single scene built by Load. The clip raises localPosition.y linearly from 0 to 2 over one
 * second, so the test can check the playing state and the sampled position from game time alone. A
 * console reaction hangs off the play reaction rather than an interaction, and the test expects
 * its message only once the clip has run to its end.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class AnimationReactionTests : GameTest
	{
		[Fact]
		public void ReactionsPlayAndWaitForStopAndSampleAnAnimation()
		{
			ManualInteraction play = null, stop = null, sample = null;
			Animation lid = null;
			Load("Animated", () =>
			{
				var open = new AnimationClip { name = "Open", length = 1f };
				// The curve gives y = 2 * t, so sampling at t = 0.5 must leave the lid at y = 1,
				// which is the value checked at the end.
				open.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0f, 1f, 2f));
				lid = Add<Animation>("Lid");
				// With autoplay off, only the play reaction can start the clip, so the first check
				// really tests that reaction.
				lid.playAutomatically = false;
				lid.AddClip(open, open.name);
				play = Add<ManualInteraction>("Play");
				var played = Add<PlayAnimationReaction>("PlayOpen").SetField("m_trigger", play).SetField("m_anim", lid).SetField("m_clip", open);
				// This reaction's trigger is the play reaction, not an interaction; "played" is
				// expected only after the clip finishes, not when it starts.
				Add<PrintToConsoleReaction>("Played").SetField("m_triggerReaction", played).SetField("m_text", "played");
				stop = Add<ManualInteraction>("Stop");
				Add<StopAnimationReaction>("StopOpen").SetField("m_trigger", stop).SetField("m_animationController", lid)
					.SetField("m_animationClip", open);
				sample = Add<ManualInteraction>("Sample");
				Add<SetAnimationTimeReaction>("HalfOpen").SetField("m_trigger", sample).SetField("m_anim", lid)
					.SetField("m_clip", open).SetField("m_targetTime", 0.5f);
			});

			play.Fire();
			// Half-way through the one-second clip it is still playing and nothing is logged; 0.5
			// + 0.7 = 1.2 s is past its end, so it has stopped and the message appears exactly
			// once.
			PlayerLoop.Run(0.5f);
			Assert.True(lid.isPlaying);
			Assert.DoesNotContain("played", Logged);
			PlayerLoop.Run(0.7f);
			Assert.False(lid.isPlaying);
			Assert.Equal(new List<string> { "played" }, Logged);

			play.Fire();
			// Playing again for 0.3 s, then stopping, leaves the clip stopped well before its
			// one-second length runs out.
			PlayerLoop.Run(0.3f);
			stop.Fire();
			PlayerLoop.Run(0.1f);
			Assert.False(lid.isPlaying);

			sample.Fire();
			PlayerLoop.Run(0.1f);
			// The target time of 0.5 gives y = 0.5 * 2 = 1, compared to three decimals.
			Assert.Equal(1f, lid.transform.localPosition.y, 3);
		}
	}
}
