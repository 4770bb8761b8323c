/*
 * Checks that reactions find one another through a RuntimeIdentity claimed at run time. StartOf
 * makes a runtime trigger on the identity's start. BuildClaimant makes an object that claims the
 * identity and whose manual trigger starts a print.
 */
using System.Collections.Generic;
using Belviro.Core;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class RuntimeIdentityTests : GameTest
	{
		private static List<RuntimeIDReaction> StartOf(RuntimeIdentity identity)
		{
			return new List<RuntimeIDReaction> { new RuntimeIDReaction { m_reaction = identity, m_moment = Reaction.Moment.START } };
		}

		private static ManualInteraction BuildClaimant(RuntimeIdentity identity)
		{
			var claimant = new GameObject("Claimant");
			var trigger = claimant.AddComponent<ManualInteraction>();
			claimant.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", trigger).SetField("m_text", "claimant");
			claimant.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", identity);
			return trigger;
		}

		[Fact]
		public void AReactionFindsAnotherByItsIdentityWhetherItAsksBeforeOrAfterTheClaim()
		{
			var identity = new RuntimeIdentity();
			ManualInteraction trigger = null;
			Load("Scene", () =>
			{
				Add<PrintToConsoleReaction>("Before").SetField("m_text", "before").SetField("m_runtimeTriggers", StartOf(identity));
				trigger = BuildClaimant(identity);
			});
			Assert.Equal("Claimant", identity.CurrentClaimant.name);
			// This reaction is added after the scene has loaded and the claim is made, and a step
			// runs before the trigger fires.
			Add<PrintToConsoleReaction>("After").SetField("m_text", "after").SetField("m_runtimeTriggers", StartOf(identity));
			PlayerLoop.Step();

			trigger.Fire();
			PlayerLoop.Run(0.5f);

			Assert.Contains("before", Logged);
			Assert.Contains("after", Logged);
		}

		[Fact]
		public void TheIdentityIsFreedWithItsClaimantAndClaimedAgainInTheNextScene()
		{
			var identity = new RuntimeIdentity();
			Load("Scene", () => BuildClaimant(identity));
			var first = identity.CurrentClaimant;

			// Object here is UnityEngine.Object. Once the claimant is destroyed and a frame has
			// passed, the identity is no longer resolved.
			Object.Destroy(first);
			PlayerLoop.Step();
			Assert.False(identity.IsResolved);

			Load("Scene", () => BuildClaimant(identity));
			Assert.True(identity.IsResolved);
			Assert.NotSame(first, identity.CurrentClaimant);
		}
	}
}
