using System;
using System.Linq;
using Belviro.Core;
using CrimeLab.Tutorial;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	/// <summary>
	/// A level seen along +z with navigation points A (start) - B - C in a row, an orthographic UI camera whose UI root holds the
	/// tutorial system, and two triggers whose reactions start and finish the tutorials.
	/// </summary>
	public class TutorialTests : GameTest
	{
		private const int c_uiLayer = 5;

		private Camera m_camera, m_uiCamera;
		private NavigationManager m_nav;
		private NavigationPointBehaviour m_a, m_b, m_c;
		private TutorialSystem m_tutorials;
		private ManualInteraction m_begin, m_finish;
		private RuntimeIdentity m_beginId, m_finishId;

		public TutorialTests()
		{
			Load("Boot", () =>
			{
				Add<GameDataStoreManager>("GameDataStore");
				var gestures = new GameObject("Gestures");
				gestures.AddComponent<TapRecognizer>();
				gestures.AddComponent<DragRecognizer>();
				gestures.AddComponent<PinchRecognizer>();
				gestures.AddComponent<GestureManager>();
			});
		}

		#region The level

		private void LoadLevel(Action extras)
		{
			Load("Level", () =>
			{
				m_camera = AddCamera();
				Add<GenericEventHandler>("Events");
				var cameras = Add<CameraManager>("Cameras");
				cameras.m_mainCamera = m_camera;
				cameras.CameraControlScreenMask = -1;
				m_nav = Add<NavigationManager>("Navigation");
				m_a = AddPoint("A", new Vector3(0f, 0f, 0f));
				m_b = AddPoint("B", new Vector3(-3f, 0f, 10f));
				m_c = AddPoint("C", new Vector3(1f, 0f, 20f));
				m_a.AccessPoints.Add(m_b);
				m_b.AccessPoints.AddRange(new CameraPointBehaviour[] { m_a, m_c });
				m_c.AccessPoints.Add(m_b);
				m_nav.m_startNavigationPoint = m_a;
				var globals = Add<GameSpecificGlobals>("Globals");
				globals.m_cameraManager = cameras;
				globals.m_navigationManager = m_nav;

				m_uiCamera = Add<Camera>("UI Camera");
				m_uiCamera.orthographic = true;
				m_uiCamera.depth = 1f;
				m_uiCamera.cullingMask = 1 << c_uiLayer;
				m_uiCamera.transform.position = new Vector3(1000f, 0f, -10f);
				m_uiCamera.gameObject.AddComponent<UICamera>();
				m_tutorials = UI<TutorialSystem>("Tutorials", null, 0f, 0f).SetField("m_camera", m_camera);
				m_tutorials.transform.position = new Vector3(1000f, 0f, 0f);
				m_tutorials.transform.localScale = Vector3.one * 0.01f;

				m_beginId = Reacting("Begin", out m_begin);
				m_finishId = Reacting("Finish", out m_finish);
				extras();
			});
			PlayerLoop.Run(1f);
		}

		private NavigationPointBehaviour AddPoint(string name, Vector3 zone)
		{
			var go = AddTarget(name, zone.x, zone.y);
			go.transform.position = zone;
			go.transform.parent = m_nav.transform;
			var view = new GameObject(name + " view");
			view.transform.position = zone + new Vector3(0f, 0f, 1f);
			view.transform.parent = go.transform;
			var shape = go.AddComponent<ClickableCircleShape>();
			shape.m_position = zone;
			shape.m_radius = 2f;
			shape.m_lowerY = -1f;
			shape.m_upperY = 1f;
			go.AddComponent<ClickableArea>();
			go.AddComponent<CameraPoint>();
			return go.AddComponent<NavigationPointBehaviour>().SetField("m_cameraTransformPoint", view);
		}

		private static T UI<T>(string name, Transform parent, float x, float y) where T : Component
		{
			var ui = Add<T>(name);
			ui.gameObject.layer = c_uiLayer;
			ui.transform.parent = parent;
			ui.transform.localPosition = new Vector3(x, y, 0f);
			ui.transform.localScale = Vector3.one;
			return ui;
		}

		/// <summary>
		/// The identity the object claims when it starts.
		/// </summary>
		private static RuntimeIdentity Claim(Component component)
		{
			var identity = new RuntimeIdentity();
			component.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", identity);
			return identity;
		}

		/// <summary>
		/// A reaction, known by its identity, to a trigger the test fires.
		/// </summary>
		private static RuntimeIdentity Reacting(string name, out ManualInteraction trigger)
		{
			trigger = Add<ManualInteraction>(name);
			return Claim(trigger.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", trigger).SetField("m_text", name));
		}

		/// <summary>
		/// A tutorial that completes when the reaction of that identity completes.
		/// </summary>
		private static InteractiveTutorial Tutorial(string name, RuntimeIdentity completeWhen)
		{
			return Add<InteractiveTutorial>(name).SetField("m_completeReaction", completeWhen)
				.SetField("m_completeMoment", Reaction.Moment.COMPLETION);
		}

		private static T Fragment<T>(InteractiveTutorial tutorial, Component affected) where T : InteractiveTutorialFragment
		{
			var fragment = new GameObject(typeof(T).Name).AddComponent<T>();
			fragment.transform.parent = tutorial.transform;
			return affected == null ? fragment : fragment.SetField("m_affectedObject", Claim(affected));
		}

		private static InteractiveTutorialSet Set(RuntimeIdentity startWhen, params InteractiveTutorial[] tutorials)
		{
			return Add<InteractiveTutorialSet>("Tutorial Set").SetField("m_startWhen", startWhen).SetField("m_tutorials", tutorials);
		}

		private static void Fire(ManualInteraction trigger)
		{
			trigger.Fire();
			PlayerLoop.Run(0.2f);
		}

		private void Tap(Component point)
		{
			Click(point.gameObject);
			PlayerLoop.Run(2f);
		}

		#endregion

		[Fact]
		public void ASetRunsItsTutorialsInOrderAppliesTheirFragmentsWhileTheyRunAndResumesAtTheSavedOne()
		{
			UISprite button = null;
			Transform marker = null, spot = null;
			ManualInteraction finishFirst = null, save = null;
			Action level = () =>
			{
				button = Add<UISprite>("Button");
				button.gameObject.AddComponent<BoxCollider>();
				marker = new GameObject("Marker").transform;
				spot = new GameObject("Spot").transform;
				spot.localPosition = new Vector3(2f, 3f, 0f);
				var first = Tutorial("First", Reacting("Finish First", out finishFirst));
				Fragment<DisableSpriteTutorialFragment>(first, button);
				var second = Tutorial("Second", m_finishId);
				Fragment<SetPositionTutorialFragment>(second, marker).SetField("m_position", Claim(spot));
				second.gameObject.AddComponent<InteractiveTutorialReactionDriver>().SetField("m_tutorial", second)
					.SetField("m_completed", second.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_text", "second done"));
				Set(m_beginId, first, second);
				save = Add<ManualInteraction>("Save");
				save.gameObject.AddComponent<SaveCaptureReaction>().SetField("m_trigger", save);
			};
			LoadLevel(level);
			Fire(finishFirst);
			Assert.Equal(1f, button.alpha);

			Fire(m_begin);
			Fire(m_begin);
			Assert.Equal(0.5f, button.alpha);
			Assert.False(button.collider.enabled);
			Assert.Equal(Vector3.zero, marker.localPosition);
			Fire(finishFirst);
			Assert.Equal(1f, button.alpha);
			Assert.True(button.collider.enabled);
			Assert.Equal(spot.localPosition, marker.localPosition);
			Fire(save);

			LoadLevel(level);
			Assert.Equal(spot.localPosition, marker.localPosition);
			Assert.Equal(1f, button.alpha);
			Fire(m_finish);
			Assert.Equal(Vector3.zero, marker.localPosition);
			Assert.Contains("second done", Logged);
			Assert.Empty(Errors);
		}

		[Fact]
		public void EachFragmentHoldsItsRestrictionOrGuideWhileTheTutorialRunsAndLetsGoWhenItCompletes()
		{
			ManualInteraction save = null;
			ScannableArea area = null;
			BoxCollider uv = null;
			Transform symbolParent = null;
			GameObject pulse = null;
			LoadLevel(() =>
			{
				m_b.SetField("m_isLocked", true);
				var tutorial = Tutorial("Guide", m_finishId);
				Fragment<LimitCameraPointsTutorialFragment>(tutorial, m_nav).SetField("m_cameraPoint", Claim(m_b));
				Fragment<StopPinchNavigationTutorialFragment>(tutorial, m_nav);
				Fragment<MoveForwardTutorialFragment>(tutorial, null).SetField("m_cameraPoint", Claim(m_c));
				Fragment<DisableSavingTutorialFragment>(tutorial, null);
				var item = new GameObject("Item");
				area = new GameObject("Area").AddComponent<ScannableArea>();
				area.transform.parent = item.transform;
				Fragment<DisableScanAreasTutorialFragment>(tutorial, item.transform);
				uv = Add<BoxCollider>("UV button");
				Fragment<UVButtonTutorialFragment>(tutorial, uv);
				symbolParent = new GameObject("Symbol spot").transform;
				Fragment<ShowSymbolTutorialFragment>(tutorial, null).SetField("m_tutorialPrefab", new GameObject("Arrow"))
					.SetField("m_tutorialParent", Claim(symbolParent));
				var pulsing = new GameObject("Pulsing");
				pulse = new GameObject("Pulse");
				pulse.transform.parent = pulsing.transform;
				pulse.AddComponent<InteractiveTutorialFragment>();
				pulse.SetActive(false);
				Fragment<PulseSpriteTutorialFragment>(tutorial, pulsing.transform);
				Set(m_beginId, tutorial);
				save = Add<ManualInteraction>("Save");
				save.gameObject.AddComponent<SaveCaptureReaction>().SetField("m_trigger", save);
			});
			var slot = SingletonManager.Get<GameDataStoreManager>().CurrentSlot;

			Fire(m_begin);
			Tap(m_c);
			Assert.Same(m_a, m_nav.CurrentCameraPoint);
			Tap(m_b);
			Assert.Same(m_b, m_nav.CurrentCameraPoint);
			Assert.False(m_nav.CanPinch);
			Fire(save);
			Assert.False(slot.Data.m_sceneCaptures.ContainsKey("Level"));
			Assert.False(area.enabled);
			Assert.False(uv.enabled);
			Assert.Equal("Arrow(Clone)", symbolParent.Cast<Transform>().Single().name);
			Assert.True(pulse.activeSelf);

			Fire(m_finish);
			Tap(m_c);
			Assert.Same(m_c, m_nav.CurrentCameraPoint);
			Assert.True(m_nav.CanPinch);
			Assert.True(slot.Data.m_sceneCaptures.ContainsKey("Level"));
			Assert.True(area.enabled);
			Assert.False(uv.enabled);
			Assert.Empty(symbolParent.Cast<Transform>());
			Assert.False(pulse.activeSelf);
			Assert.Empty(Errors);
		}
	}
}
