/*
 * Drives the camera and navigation code with simulated taps, drags and two-finger pinches on a
 * small level built by LoadLevel. The checks read the navigation manager's current point and the
 * camera's transform. Each test wires its own interactions and reactions through LoadLevel's extra
 * callback, which runs inside the Level builder after the shared points and access links are in
 * place. The gesture helpers run fixed stretches of game time afterwards so that travel has
 * settled before anything is asserted. Logs attaches console reactions so the tests can check the
 * order of events in the Logged lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class CameraTests : GameTest
	{
		/// <summary>
		/// These fields are set by LoadLevel, and the helpers and assertions read them afterwards.
		/// </summary>
		private Camera m_camera;
		private CameraManager m_cameras;
		private NavigationManager m_nav;
		private NavigationPointBehaviour m_a, m_b, m_c, m_d;
		private InspectionPointBehaviour m_i;

		/// <summary>
		/// A level seen along +z: A (start) - B - C in a row of access, I an inspection point under B looking at itself,
		/// D a point nothing leads to. Each point is a box at its tap zone with its view one unit behind.
		/// </summary>
		private void LoadLevel(Action extra = null)
		{
			// Gesture input is built in a separate Boot scene, loaded before the Level scene.
			Load("Boot", () =>
			{
				AddGestures();
			});
			Load("Level", () =>
			{
				m_camera = AddCamera();
				Add<GenericEventHandler>("Events");
				m_cameras = Add<CameraManager>("Cameras");
				m_cameras.m_mainCamera = m_camera;
				// A mask of -1 has every bit set, so a drag over any layer may turn the camera;
				// the drag test clears bit 5 to exclude one layer.
				m_cameras.CameraControlScreenMask = -1;
				m_nav = Add<NavigationManager>("Navigation");
				m_a = AddPoint<NavigationPointBehaviour>("A", m_nav.transform, new Vector3(0f, 0f, 0f), 1f);
				m_b = AddPoint<NavigationPointBehaviour>("B", m_nav.transform, new Vector3(-3f, 0f, 10f), 1f);
				m_c = AddPoint<NavigationPointBehaviour>("C", m_nav.transform, new Vector3(1f, 0f, 20f), 1f);
				m_d = AddPoint<NavigationPointBehaviour>("D", m_nav.transform, new Vector3(6f, 0f, 15f), 1f);
				m_i = AddPoint<InspectionPointBehaviour>("I", m_b.transform, new Vector3(-5f, 0f, 15f), -3f)
					.SetField("m_canTapToOther", true);
				// I's focus point is its own transform.
				m_i.SetField("m_focusPoint", m_i.transform);
				// The access links are A-B, B-C and B-I in both directions; D has none, so it can
				// never be reached, and A reaches C only through B.
				m_a.AccessPoints.Add(m_b);
				m_b.AccessPoints.AddRange(new CameraPointBehaviour[] { m_a, m_c, m_i });
				m_c.AccessPoints.Add(m_b);
				m_i.AccessPoints.Add(m_b);
				// Starting at A and running one second settles the camera there before any test
				// asserts.
				m_nav.m_startNavigationPoint = m_a;
				var globals = Add<GameSpecificGlobals>("Globals");
				globals.m_cameraManager = m_cameras;
				globals.m_navigationManager = m_nav;
				if (extra != null)
				{
					extra();
				}
			});
			PlayerLoop.Run(1f);
		}

		/// <summary>
		/// Adds a console reaction that this interaction triggers to print the text, and returns
		/// the interaction so that calls can be chained.
		/// </summary>
		private static T Logs<T>(T interaction, string text) where T : Interaction
		{
			interaction.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", interaction).SetField("m_text", text);
			return interaction;
		}

		/// <summary>
		/// The reaction of type T sits on a child of a CompoundReaction that the manual interaction
		/// triggers, so T runs as one step of that compound.
		/// </summary>
		private static T Triggered<T>(string name, ManualInteraction trigger) where T : Reaction
		{
			var compound = Add<CompoundReaction>(name).SetField("m_trigger", trigger);
			var reaction = new GameObject(name + " step").AddComponent<T>();
			reaction.transform.parent = compound.transform;
			return reaction;
		}

		/// <summary>
		/// Two seconds after the click is enough for travel between neighbouring points to finish.
		/// </summary>
		private void Tap(Component point)
		{
			Click(point.gameObject);
			PlayerLoop.Run(2f);
		}

		/// <summary>
		/// The drag presses at from, moves in ten equal steps and releases at from + by; with by =
		/// (0.3 * width, 0), step 5 is at from + (0.15 * width, 0).
		/// </summary>
		private static void Drag(Vector2 from, Vector2 by)
		{
			Mouse(from, true);
			for (int step = 1; step <= 10; step++)
			{
				Mouse(from + by * (step / 10f), true);
			}
			Mouse(from + by, false);
			PlayerLoop.Run(1f);
		}

		/// <summary>
		/// The two touches sit on a horizontal line through centre, and the gap is lerped over six
		/// frames; for 100 -&gt; 400 the gaps are 100, 160, 220, 280, 340 and 400.
		/// </summary>
		private static void Pinch(Vector2 centre, float fromGap, float toGap)
		{
			for (int step = 0; step <= 5; step++)
			{
				float gap = Mathf.Lerp(fromGap, toGap, step / 5f);
				Input.SetTouch(0, centre - new Vector2(gap * 0.5f, 0f));
				Input.SetTouch(1, centre + new Vector2(gap * 0.5f, 0f));
				PlayerLoop.Step();
			}
			Input.EndTouch(0);
			Input.EndTouch(1);
			PlayerLoop.Run(2f);
		}

		/// <summary>
		/// Both must agree: the manager's current point, and the camera within 0.01 of that point's
		/// camera transform.
		/// </summary>
		private void AssertCameraAt(CameraPointBehaviour point)
		{
			Assert.Same(point, m_nav.CurrentCameraPoint);
			Assert.True(Vector3.Distance(point.CameraTransform.transform.position, m_camera.transform.position) < 0.01f,
				"camera at " + point.name);
		}

		/// <summary>
		/// Maps a Euler angle from 0..360 to -180..180, so 350 reads as -10 and can be compared
		/// with signed limits.
		/// </summary>
		private static float Signed(float angle)
		{
			return Mathf.DeltaAngle(0f, angle);
		}

		[Fact]
		public void TappingAPointFurtherOnTravelsThroughTheWayAndFiresTheArriveLeaveTravelAndRequestInteractions()
		{
			LoadLevel(() =>
			{
				Logs(Add<CameraPointLeaveInteraction>("Left A").SetField("m_cameraPoint", m_a), "left A");
				Logs(Add<CameraPointInteraction>("Via B").SetField("m_cameraPoint", m_b), "travelling to B");
				Logs(Add<CameraPointRequestInteraction>("Asked C").SetField("m_cameraPoint", m_c.GetComponent<CameraPoint>()), "C requested");
				Logs(Add<CameraPointArriveInteraction>("At C").SetField("m_cameraPoint", m_c), "arrived at C");
			});
			AssertCameraAt(m_a);

			// From A, tapping C travels A -> B -> C, so A's leave, B's travel, C's request and C's
			// arrival must be logged in that order.
			Tap(m_c);

			AssertCameraAt(m_c);
			// The previous point is B, the last waypoint, not the starting point A.
			Assert.Same(m_b, m_nav.PreviousCameraPoint);
			var expected = new List<string> { "left A", "travelling to B", "C requested", "arrived at C" };
			// FindAll keeps only the four expected lines, so other log lines do not affect the
			// order check.
			Assert.Equal(expected, Logged.FindAll(expected.Contains));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TappingAPointThatCannotBeReachedShowsItsHint()
		{
			var hint = new CrimeLab.Dialog.Dialog();
			int shown = 0;
			hint.Viewing += () => shown++;
			LoadLevel(() =>
			{
				Add<CrimeLab.Dialog.DialogView>("Dialog").SetField("m_panel", new GameObject("Dialog panel"));
				var hints = Add<HintTree>("Hints");
				hints.m_hintsTree = new List<Hint> { new Hint { m_cameraPointForTrigger = m_d.GetComponent<CameraPoint>(), m_message = hint } };
			});

			// D has no access links, so the camera stays at A, and the hint tied to D is viewed
			// exactly once.
			Tap(m_d);

			AssertCameraAt(m_a);
			Assert.Equal(1, shown);
		}

		[Fact]
		public void PinchingInEntersTheObjectsPointAndPinchingOutOrItsReactionGoesBack()
		{
			ManualInteraction pinchOut = null;
			LoadLevel(() =>
			{
				// B's pinch-out path leads to A, and both the simulated reaction and a real
				// pinch-out use it.
				m_b.m_pinchSettings.m_pinchOutPath.Add(m_a);
				pinchOut = Add<ManualInteraction>("Pinch out");
				Add<SimulatePinchOutReaction>("Simulated").SetField("m_trigger", pinchOut).SetField("m_alwaysPinch", true);
			});
			Tap(m_b);

			// Pinching in over I's screen position enters I; pinching out at (512, 384) returns to
			// B; the simulated pinch-out then moves from B along its path to A.
			Pinch(ScreenPointOf(m_i.gameObject), 100f, 400f);
			AssertCameraAt(m_i);
			Pinch(new Vector2(512f, 384f), 400f, 100f);
			AssertCameraAt(m_b);
			pinchOut.Fire();
			PlayerLoop.Run(2f);
			AssertCameraAt(m_a);
		}

		[Fact]
		public void LocksTheListToCompleteAndReactionsDecideWhereTheCameraMayGo()
		{
			ManualInteraction lockB = null, goToB = null, back = null, goToLockedB = null;
			LoadLevel(() =>
			{
				lockB = Add<ManualInteraction>("Lock B");
				// B is locked before the test starts moving.
				Add<LockNavigationPointReaction>("Lock").SetField("m_trigger", lockB).m_navPointCamera = m_b;
				goToLockedB = Add<ManualInteraction>("Go to locked B");
				var keepLocked = Triggered<MoveToCameraPointReaction>("Move to locked B", goToLockedB);
				keepLocked._newCameraPoint = m_b;
				// This move keeps the lock, so the camera must stay at A; the other move leaves
				// m_autoUnlock as it is and does reach B.
				keepLocked.m_autoUnlock = false;
				goToB = Add<ManualInteraction>("Go to B");
				Triggered<MoveToCameraPointReaction>("Move", goToB)._newCameraPoint = m_b;
				back = Add<ManualInteraction>("Back");
				Triggered<NavigateBackReaction>("Back", back);
				var list = new List<NavigationListToComplete.NavigationInteractivity>();
				foreach (var point in new CameraPointBehaviour[] { m_b, m_i })
				{
					var allowed = new NavigationListToComplete.NavigationInteractivity { m_cameraPoint = point };
					list.Add(allowed.SetField("m_onlyAllowTheseInteractions", new List<Belviro.Core.RuntimeIdentity>()));
				}
				Add<NavigationListToComplete>("Only B and I").SetField("m_navManager", m_nav).SetField("m_orderedList", list);
				// B on the path logs "B on the path", and the test expects that line once the
				// camera has moved to B.
				Logs(Add<NavigationPathContainsPointInteraction>("B on path").SetField("m_point", m_b), "B on the path");
			});

			lockB.Fire();
			// One step lets the lock reaction run before the tap, so the tap already meets a
			// locked B.
			PlayerLoop.Step();
			Tap(m_b);
			AssertCameraAt(m_a);
			goToLockedB.Fire();
			PlayerLoop.Run(2f);
			AssertCameraAt(m_a);
			goToB.Fire();
			PlayerLoop.Run(2f);
			AssertCameraAt(m_b);
			Assert.Contains("B on the path", Logged);
			Tap(m_c);
			AssertCameraAt(m_b);
			Tap(m_i);
			AssertCameraAt(m_i);
			back.Fire();
			PlayerLoop.Run(2f);
			AssertCameraAt(m_b);
		}

		[Fact]
		public void ACompoundAreaIsTappedAtItsOwnShapeAndAnInterestingPointsViewFollowsTheObjectItIsOn()
		{
			NavigationPointBehaviour e = null;
			GameObject car = null, carView = null;
			LoadLevel(() =>
			{
				// E's shape is a circle at (3, 0, 10) on a compound clickable area, and it is
				// linked both ways with A so that a tap from A can reach it.
				var area = AddTarget("E", 3f, 0.5f);
				area.transform.position = new Vector3(3f, 0.5f, 10f);
				area.transform.parent = m_nav.transform;
				area.AddComponent<ClickableCircleShape>().m_position = new Vector3(3f, 0f, 10f);
				area.AddComponent<CompoundClickableArea>();
				area.AddComponent<CameraPoint>();
				e = area.AddComponent<NavigationPointBehaviour>().SetField("m_cameraTransformPoint", new GameObject("E view"));
				e.AccessPoints.Add(m_a);
				m_a.AccessPoints.Add(e);
				car = new GameObject("Car");
				carView = new GameObject("Car view");
				// The car point's view object is given with the car transform in
				// m_childTransformsToThisObject.
				Add<InterestingPointBehaviour>("Car point").SetField("m_cameraTransformPoint", carView)
					.SetField("m_childTransformsToThisObject", car.transform).SetField("m_viewPoints", new CameraPointBehaviour[] { m_b });
			});

			Tap(e);
			// The car moves only after the travel to E has settled, and no frame runs before the
			// check that the view sits where the car is.
			car.transform.position = new Vector3(0f, 0f, 5f);

			AssertCameraAt(e);
			Assert.Equal(car.transform.position, carView.transform.position);
			Assert.Empty(Errors);
		}

		[Fact]
		public void DragsTurnTheCameraWithinTheLimitsAndInversionUnlessTheyStartOnABlockerOrOutsideTheMask()
		{
			ManualInteraction mutate = null;
			GameObject blocker = null, outside = null;
			LoadLevel(() =>
			{
				// ~(1 << 5) clears only bit 5, so a drag that starts over the layer-5 object is
				// ignored while the rest of the screen still works.
				m_cameras.CameraControlScreenMask = ~(1 << 5);
				blocker = AddTarget("Blocker", 0f, 2f);
				blocker.transform.position = new Vector3(0f, 2f, 8f);
				blocker.AddComponent<CameraMovementBlocker>();
				outside = AddTarget("UI", -1.5f, 2f);
				outside.transform.position = new Vector3(-1.5f, 2f, 8f);
				outside.layer = 5;
				// The new settings clamp the horizontal angle to -10..10 and override the global
				// inversion, only for B.
				var narrow = new CameraSettings { m_useDefaults = false, horizontalLimits = new FovLimits(-10f, 10f) };
				narrow.m_inverseSettings.m_overrideGlobalSettings = true;
				mutate = Add<ManualInteraction>("Narrow B");
				Add<MutateCameraSettingsReaction>("Mutate").SetField("m_trigger", mutate).SetField("m_cameraPoint", m_b)
					.SetField("m_newSettings", narrow);
			});
			// Every drag moves right by 30% of the screen width.
			var right = new Vector2(0.3f * Screen.width, 0f);

			Drag(ScreenPointOf(blocker), right);
			Drag(ScreenPointOf(outside), right);
			// Neither the blocker drag nor the layer-5 drag turns the camera, so yaw stays at 0.
			Assert.Equal(0f, Signed(m_camera.transform.eulerAngles.y), 2);
			Drag(new Vector2(200f, 700f), right);
			// A free drag from (200, 700) at A turns the camera to a yaw between -55 and -40.
			Assert.InRange(Signed(m_camera.transform.eulerAngles.y), -55f, -40f);

			mutate.Fire();
			Tap(m_b);
			Drag(new Vector2(200f, 700f), right);
			// At B the same drag is clamped to the 10-degree limit, and the overridden inversion
			// turns it to +10 instead of a negative angle.
			Assert.Equal(10f, Signed(m_camera.transform.eulerAngles.y), 1);

			Tap(m_i);
			Drag(new Vector2(200f, 700f), right);
			Assert.Equal(-10f, Signed(m_camera.transform.eulerAngles.y), 1);
			Assert.Equal(3f, Vector3.Distance(m_camera.transform.position, m_i.transform.position), 2);
		}

		/// <summary>
		/// Detail answers only at B, sign answers everywhere because its view list is empty, and
		/// clue answers only at I. Along the path A, B, I, B, the expected log is therefore: sign
		/// at A, detail at B, clue at I, then sign at B.
		/// </summary>
		[Fact]
		public void ObjectsAnswerOnlyAtTheirPointsOrEverywhereWithoutAndAHotspotFlashesUntilTheCameraTravelsToItsPoint()
		{
			GameObject detail = null, clue = null, sign = null;
			ManualInteraction flash = null;
			Renderer hotspot = null;
			LoadLevel(() =>
			{
				detail = Logs(AddTarget("Detail", -2f, 1.5f).AddComponent<ClickInteraction>(), "detail").gameObject;
				detail.transform.position = new Vector3(-2f, 1.5f, 16f);
				detail.AddComponent<InterestingPoint>().SetField("m_viewPoints", new CameraPointBehaviour[] { m_b });
				sign = Logs(AddTarget("Sign", 2f, 1.5f).AddComponent<ClickInteraction>(), "sign").gameObject;
				sign.transform.position = new Vector3(2f, 1.5f, 16f);
				sign.AddComponent<InterestingPoint>().SetField("m_viewPoints", new CameraPointBehaviour[0]);
				clue = Logs(AddTarget("Clue", -4f, 1.3f).AddComponent<ClickInteraction>(), "clue").gameObject;
				clue.transform.position = new Vector3(-4f, 1.3f, 15.5f);
				m_i.SetField("m_objectsWhichContainInteractions", new List<GameObject> { clue });
				hotspot = Add<MeshRenderer>("Hotspot");
				hotspot.sharedMaterial = new Material();
				flash = Add<ManualInteraction>("Flash");
				var spot = new HotSpot { m_hotSpotToEnable = hotspot.gameObject, m_enableInteraction = flash,
					m_disableHotspotOnArriveHere = m_b.GetComponent<CameraPoint>() };
				Add<HotSpotTree>("Hotspots").SetField("m_hotSpotsTree", new List<HotSpot> { spot });
			});

			Click(detail);
			Click(clue);
			Click(sign);
			flash.Fire();
			PlayerLoop.Run(0.5f);
			// Half a second after the flash interaction, a green channel under 0.1 counts as
			// flashing red.
			Assert.True(hotspot.material.color.g < 0.1f, "flashing red");
			Click(m_b.gameObject);
			// The hotspot turns white as soon as the click starts travel to B, with no frame run
			// first.
			Assert.Equal(Color.white, hotspot.material.color);
			PlayerLoop.Run(2f);
			Click(detail);
			Click(clue);
			Tap(m_i);
			Click(clue);
			m_nav.PinchOut(false);
			PlayerLoop.Run(2f);
			AssertCameraAt(m_b);
			Click(clue);
			Click(sign);

			Assert.Equal(new List<string> { "sign", "detail", "clue", "sign" }, Logged.FindAll(line => line == "detail" || line == "clue" || line == "sign"));
		}

		/// <summary>
		/// Checks switching between cameras, a tracker that copies the main camera, and a widget
		/// placed through an orthographic UI camera.
		/// </summary>
		[Fact]
		public void TheActiveCameraSwitchesAndBackATrackerMirrorsTheCameraAndAWidgetFollowsAWorldPoint()
		{
			Camera other = null, mirror = null, ui = null;
			TrackWorldSpacePoint widget = null;
			LoadLevel(() =>
			{
				other = Add<Camera>("Close-up camera");
				// The close-up camera starts inactive; SetActiveCamera must activate it and
				// deactivate the main camera within one step.
				other.gameObject.SetActive(false);
				mirror = Add<Camera>("Mirror");
				mirror.gameObject.AddComponent<CameraTracker>().SetField("m_targetCamera", m_camera);
				ui = Add<Camera>("UI camera");
				ui.orthographic = true;
				// The UI camera is orthographic and placed away from the level at (100, 0, -10).
				ui.transform.position = new Vector3(100f, 0f, -10f);
			});
			widget = Add<TrackWorldSpacePoint>("Label");
			// The widget follows C's transform and is placed through the UI camera; it is added
			// after LoadLevel, outside the Level builder.
			widget.Setup(m_c.transform, ui);
			var right = new Vector2(0.3f * Screen.width, 0f);

			m_cameras.SetActiveCamera(other);
			PlayerLoop.Step();
			Assert.False(m_camera.gameObject.activeSelf);
			Assert.Same(other, m_cameras.ActiveCamera);
			m_cameras.SetActiveCamera(m_camera);
			Drag(new Vector2(200f, 700f), right);

			// After switching back and dragging, only the main camera is active, and it turned as
			// it does at A in the drag test.
			Assert.True(other.gameObject.activeSelf == false && m_camera.gameObject.activeSelf);
			Assert.InRange(Signed(m_camera.transform.eulerAngles.y), -55f, -40f);
			// The mirror copies the main camera's local rotation and local position.
			Assert.Equal(m_camera.transform.localRotation.eulerAngles, mirror.transform.localRotation.eulerAngles);
			Assert.Equal(m_camera.transform.localPosition, mirror.transform.localPosition);
			var seen = m_camera.WorldToViewportPoint(m_c.transform.position);
			var shown = ui.WorldToViewportPoint(widget.transform.position);
			// C's viewport position through the main camera must match the widget's viewport
			// position through the UI camera to three decimals on both axes.
			Assert.Equal(seen.x, shown.x, 3);
			Assert.Equal(seen.y, shown.y, 3);
		}
	}
}
