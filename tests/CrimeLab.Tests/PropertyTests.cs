/*
 * Checks boolean and scalar properties wired together in scenes built in code. LoadRoom builds a
 * room where Set makes Lit true and also triggers a save capture, and Toggle flips Powered. Both
 * is an AND of its two child properties, and it prints "both on" when it turns true. Loading the
 * room again shows which values were kept. The scalar test drives one property into a material's
 * alpha and a particle system's emission rate.
 */
using System.Collections.Generic;
using Belviro.Core;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class PropertyTests : GameTest
	{
		private ManualInteraction m_set;
		private ManualInteraction m_toggle;
		private BooleanProperty m_lit;
		private BooleanProperty m_powered;
		private ANDBooleanProperty m_both;

		private void LoadRoom()
		{
			Load("Room", () =>
			{
				m_set = Add<ManualInteraction>("Set");
				m_toggle = Add<ManualInteraction>("Toggle");
				m_both = Add<ANDBooleanProperty>("Both");
				m_lit = Add<BooleanProperty>("Lit");
				m_lit.transform.parent = m_both.transform;
				// Powered starts true, so Both turns true as soon as Lit is set.
				m_powered = Add<BooleanProperty>("Powered").SetField("m_startingValue", true);
				m_powered.transform.parent = m_both.transform;
				Add<SetBooleanPropertyReaction>("SetLit").SetField("m_trigger", m_set).SetField("m_property", m_lit)
					.SetField("m_mode", SetBooleanPropertyReaction.Mode.SET_TRUE);
				Add<SetBooleanPropertyReaction>("TogglePower").SetField("m_trigger", m_toggle).SetField("m_property", m_powered)
					.SetField("m_mode", SetBooleanPropertyReaction.Mode.TOGGLE);
				var opened = Add<BooleanPropertyChanged>("BothTrue").SetField("m_property", m_both)
					.SetField("m_when", BooleanPropertyChanged.When.FIRE_ON_TRUE);
				Add<PrintToConsoleReaction>("Print").SetField("m_trigger", opened).SetField("m_text", "both on");
				Add<SaveCaptureReaction>("Save").SetField("m_trigger", m_set);
			});
		}

		[Fact]
		public void BooleanPropertiesAreSetToggledCombinedAndTheirChangesFireInteractionsAndAreSavedFromTheFirstVisit()
		{
			BootSaveSlots();
			LoadRoom();
			Assert.False(m_both.Value);
			Assert.True(m_powered.Value);

			m_set.Fire();
			PlayerLoop.Run(0.2f);
			Assert.True(m_lit.Value);
			Assert.True(m_both.Value);
			Assert.Contains("both on", Logged);

			m_toggle.Fire();
			PlayerLoop.Run(0.2f);
			Assert.False(m_powered.Value);
			Assert.False(m_both.Value);

			// Reloading the room keeps Lit true and Powered toggled off, so Both stays false.
			LoadRoom();
			Assert.True(m_lit.Value);
			Assert.False(m_powered.Value);
			Assert.False(m_both.Value);
		}

		[Fact]
		public void AScalarPropertyDrivesAMaterialsAlphaAndAParticleSystemsEmission()
		{
			ScalarProperty progress = null;
			Renderer glow = null;
			ParticleSystem smoke = null;
			Load("Scalar", () =>
			{
				progress = Add<ScalarProperty>("Progress");
				glow = Add<MeshRenderer>("Glow");
				glow.sharedMaterial = new Material();
				glow.gameObject.AddComponent<FadeAlphaFromScalarProperty>().SetField("m_property", progress).SetField("m_renderer", glow);
				smoke = Add<ParticleSystem>("Smoke");
				smoke.gameObject.AddComponent<ParticleEmissionPropertyListener>().SetField("m_property", progress)
					.SetField("m_particles", smoke).SetField("m_maxEmissionRate", 20f).SetField("m_OutputMultiplier", 30f)
					.SetField("m_dontEmitBeforeRateIs", 5f);
			});

			// The asserted rates match the value times the multiplier of 30, capped at the maximum
			// of 20 and zero below 5. So 0.1 gives 3, which becomes 0; 0.5 gives 15; and 1 gives
			// 30, capped at 20.
			progress.NotifyChanged(0.1f);
			Assert.Equal(0.1f, glow.material.color.a, 3);
			Assert.Equal(0f, smoke.emissionRate);

			progress.NotifyChanged(0.5f);
			Assert.Equal(0.5f, glow.material.color.a, 3);
			Assert.Equal(15f, smoke.emissionRate, 3);

			progress.NotifyChanged(1f);
			Assert.Equal(20f, smoke.emissionRate, 3);
		}
	}
}
