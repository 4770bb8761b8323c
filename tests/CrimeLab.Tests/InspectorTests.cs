/*
 * Builds a crime-scene level in code and drives the evidence inspector through taps, holds, drags,
 * pinches and the UV buttons. The constructor loads a boot scene with localisation, Fabric audio
 * and the gestures, and each test then loads "Level", whose builder BuildLevel wires navigation
 * points, evidence, inspection objects and the inspector UI prefab, mostly through private fields
 * set with SetField. The fields keep the built objects so that tests can assert on active states,
 * culling masks, labels and camera positions after frames run. Input helpers turn world positions
 * into screen points through the camera that renders each thing: the scene camera, the object
 * camera for the knife model, or the UI camera for buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviro.Localisation;
using CrimeLab.Investigation;
using CrimeLab.Investigation.EvidencePanel;
using CrimeLab.SceneReaction;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	/// <summary>
	/// A level seen from point A with two evidence points: a knife, inspected as a model in front of its own camera (prints on
	/// the handle, blood on the blade, fibres on the tip that only UV light shows, nothing on the guard), and a drawer inspected
	/// in place (a scratch). The inspector's UI is on a UI camera; its sounds and state reactions print what they are.
	/// </summary>
	public class InspectorTests : GameTest
	{
		/// <summary>
		/// Layers: c_ui objects are rendered only by the UI camera (mask 1 &lt;&lt; 5 = 32), scan
		/// areas sit on c_evidence, and the tip alone sits on c_uv, which only the UV mask
		/// includes.
		/// </summary>
		private const int c_ui = 5, c_evidence = 8, c_uv = 9;

		/// <summary>
		/// BuildLevel sets these during LoadLevel; xUnit makes a new instance per test, so they
		/// never carry over between tests.
		/// </summary>
		private Camera m_camera, m_objectCamera, m_uiCamera;
		private NavigationManager m_nav;
		private NavigationPointBehaviour m_a;
		private EvidenceInspectionPointBehaviour m_knifePoint, m_drawerPoint;
		private EvidenceInspector m_inspector;
		private EvidenceInspectorStateListener m_listener;
		private ScalarProperty m_scanProgress;
		private ItemHoldingEvidence m_knifeEvidence;
		private Evidence m_prints, m_blood, m_fibres, m_scratch;
		private GameObject m_knife, m_drawer, m_drawerHotspot, m_knifeModel, m_drawerInspection, m_uvOverlay, m_uvLight, m_light;
		private GameObject m_handle, m_blade, m_tip, m_guard, m_drawerArea;
		private Transform m_prefabs, m_uiRoot;

		public InspectorTests()
		{
			Load("Boot", () =>
			{
				Add<LocalisationBehaviour>("Localisation");
				Add<Fabric.FabricManager>("Fabric").gameObject.AddComponent<Fabric.EventManager>();
				AddGestures();
			});
		}

		#region The level

		/// <summary>
		/// The position is local to the parent, or world position when the parent is null.
		/// </summary>
		private static GameObject Node(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f, int layer = 0)
		{
			var go = new GameObject(name);
			go.layer = layer;
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		private static T UI<T>(string name, Transform parent, float x, float y, bool active = true) where T : Component
		{
			// Putting UI on c_ui keeps it out of the scene camera; an inactive start lets
			// alternates such as "UV off" begin hidden.
			var go = Node(name, parent, x, y, 0f, c_ui);
			go.SetActive(active);
			return go.AddComponent<T>();
		}

		private static GameObject Box(GameObject go, float width, float height)
		{
			// The collider has no depth; its size is in the node's local units, which under the UI
			// camera equal pixels.
			go.AddComponent<BoxCollider>().size = new Vector3(width, height, 0f);
			return go;
		}

		private static PrintToConsoleReaction Print(string text)
		{
			return Add<PrintToConsoleReaction>(text).SetField("m_text", text);
		}

		private static FabricEventsReaction Sound(string name)
		{
			return Add<FabricEventsReaction>(name).SetField("m_events", new[] { name });
		}

		private static Evidence AddEvidence(string name, ItemHoldingEvidence item)
		{
			// The evidence's found key is "Found_" followed by its name, and it sits under its
			// item so the item holds it.
			return Node(name, item.transform).AddComponent<Evidence>().SetField("m_foundKey", "Found_" + name);
		}

		private static GameObject ScanArea(string name, Transform parent, float x, float y, Evidence evidence, int layer = c_evidence)
		{
			var area = Box(Node(name, parent, x, y, 0f, layer), 1f, 1f);
			// A null evidence makes an area that holds nothing, as the guard does.
			area.AddComponent<ScannableArea>().SetField("m_evidence", evidence);
			return area;
		}

		private T AddInspectionObject<T>(string name, GameObject inScene, GameObject inspectorObject) where T : InspectionObject
		{
			// Clicking the object in the scene is what triggers the inspection, and the scene
			// transform is also the panel point.
			var trigger = inScene.AddComponent<ClickInteraction>();
			return Add<T>(name).SetField("m_evidenceInspectorObject", inspectorObject.GetComponent<EvidenceInspectorObject>())
				.SetField("m_panelPoint", inScene.transform).SetField("m_trigger", trigger);
		}

		private EvidenceInspectorUI BuildInspectorUI()
		{
			var ui = UI<EvidenceInspectorUI>("Inspector UI", m_prefabs, 0f, 0f);
			var animation = ui.gameObject.AddComponent<Animation>();
			// The clips carry only names and lengths; the event at the end of the 0.3-second close
			// clip calls CloseUI, so closing waits for that animation.
			var open = new AnimationClip { name = "Open", length = 0.2f };
			var close = new AnimationClip { name = "Close", length = 0.3f };
			close.AddEvent(new AnimationEvent { time = 0.3f, functionName = "CloseUI" });
			animation.AddClip(open, open.name);
			animation.AddClip(close, close.name);
			var closeButton = UI<UIButton>("Close", ui.transform, 450f, 330f);
			// Clicking the close button calls the UI's PinchedToExit by name.
			closeButton.onClick.Add(new EventDelegate(ui, "PinchedToExit"));
			var bullet = UI<UISprite>("Bullet", m_prefabs, 0f, 0f);
			// Bullets are 300 by 20; the tests expect them stacked 40 apart under the "Bullets"
			// anchor.
			bullet.SetDimensions(300, 20);
			bullet.gameObject.AddComponent<AnimatedAlpha>();
			UI<UILabel>("Text", bullet.transform, 0f, 0f);
			var upload = UI<EvidenceUploadingUIObject>("Upload", m_prefabs, 0f, 0f);
			upload.SetField("m_progressBar", UI<UIProgressBar>("Bar", upload.transform, 0f, 0f))
				.SetField("m_message", UI<UILabel>("Message", upload.transform, 0f, 20f));
			// "UV on" and "UV off" share the point (450, 250) and "UV off" starts inactive, so
			// repeated taps on one point toggle UV.
			ui.SetField("m_examineEvidenceString", "Inspector_Examine").SetField("m_examineEvidenceFingerprintString", "Inspector_ExamineFingerprint")
				.SetField("m_nothingToExamineString", "Inspector_NothingToExamine").SetField("m_fingerScannedString", "Inspector_FingerScanned")
				.SetField("m_open", open).SetField("m_close", close).SetField("m_closeButton", Box(closeButton.gameObject, 60f, 60f).GetComponent<UIButton>())
				.SetField("m_uvOn", Box(UI<UIButton>("UV on", ui.transform, 450f, 250f).gameObject, 60f, 60f).GetComponent<UIButton>())
				.SetField("m_uvOff", Box(UI<UIButton>("UV off", ui.transform, 450f, 250f, false).gameObject, 60f, 60f).GetComponent<UIButton>())
				.SetField("m_evidenceDiscoveredText", UI<UILabel>("Discovered", ui.transform, -400f, 340f))
				.SetField("m_evidenceUploadProgressPrefab", upload).SetField("m_pinchPrefab", Node("Pinch hint", m_prefabs))
				.SetField("m_pinchParent1", Node("Pinch left", ui.transform, -300f, -300f).transform)
				.SetField("m_pinchParent2", Node("Pinch right", ui.transform, 300f, -300f).transform).SetField("m_secondsBeforePinch", 2f)
				.SetField("m_evidenceBulletPointPrefab", bullet).SetField("m_evidenceBulletPointFirstAnchor", Node("Bullets", ui.transform, -400f, 300f).transform)
				.SetField("m_fullyExaminedSprite", UI<UISprite>("Fully examined", ui.transform, 0f, 340f, false))
				.SetField("m_notFullyExaminedSprite", UI<UISprite>("Not fully examined", ui.transform, 0f, 340f));
			return ui;
		}

		private void BuildLevel()
		{
			m_camera = AddCamera();
			Add<GenericEventHandler>("Events");
			var cameras = Add<CameraManager>("Cameras");
			cameras.m_mainCamera = m_camera;
			// A mask of -1 has every bit set, so camera control takes input from all of the
			// screen.
			cameras.CameraControlScreenMask = -1;
			m_nav = Add<NavigationManager>("Navigation");
			// A sits at the origin with its view 1 unit forward; each evidence point's zone is at
			// z 10 with its view 3 units back, at z 7.
			m_a = AddPoint<NavigationPointBehaviour>("A", m_nav.transform, Vector3.zero, 1f);
			m_knifePoint = AddPoint<EvidenceInspectionPointBehaviour>("Knife point", m_a.transform, new Vector3(-4f, 0f, 10f), -3f);
			m_drawerPoint = AddPoint<EvidenceInspectionPointBehaviour>("Drawer point", m_a.transform, new Vector3(4f, 0f, 10f), -3f);
			// Access is added both ways, so the camera can go from A to either point and back.
			foreach (var point in new[] { m_knifePoint, m_drawerPoint })
			{
				point.SetField("m_focusPoint", point.transform);
				point.AccessPoints.Add(m_a);
				m_a.AccessPoints.Add(point);
			}
			m_nav.m_startNavigationPoint = m_a;
			var monologues = Add<_3DObjectManager>("3D GUI");
			m_prefabs = new GameObject("Prefabs").transform;
			// The prefab parent is inactive, so templates under it stay out of play and only their
			// copies run.
			m_prefabs.gameObject.SetActive(false);
			Add<EvidenceInfoListener>("Evidence info").SetField("m_panelPrefab", Node("Evidence panel", m_prefabs).AddComponent<EvidencePanel>());

			// The evidence: the knife's and the drawer's
			m_knifeEvidence = Add<ItemHoldingEvidence>("Knife evidence");
			m_prints = AddEvidence("Prints", m_knifeEvidence);
			m_blood = AddEvidence("Blood", m_knifeEvidence);
			m_fibres = AddEvidence("Fibres", m_knifeEvidence);
			var drawerEvidence = Add<ItemHoldingEvidence>("Drawer evidence");
			m_scratch = AddEvidence("Scratch", drawerEvidence);

			// The knife in the scene and its model on the inspection stage, far off, in front of the object camera
			m_knife = AddTarget("Knife", -4f, 0.5f);
			// The knife stands at z 12, beyond its point's zone at z 10, so from A a tap reaches
			// the knife itself.
			m_knife.transform.position = new Vector3(-4f, 0.5f, 12f);
			m_objectCamera = Add<Camera>("Object camera");
			// The object camera looks at the knife model at x 100 and renders nothing until the
			// inspector sets its mask; tests expect 1 << c_evidence while open and 0 after.
			m_objectCamera.transform.position = new Vector3(100f, 0f, -5f);
			m_objectCamera.depth = 2f;
			m_objectCamera.cullingMask = 0;
			m_objectCamera.gameObject.AddComponent<UICamera>();
			m_knifeModel = Node("Knife model", null, 100f, 0f, 0f);
			m_knifeModel.SetActive(false);
			m_knifeModel.AddComponent<EvidenceModelView>();
			m_handle = ScanArea("Handle", m_knifeModel.transform, -1.5f, 0f, m_prints);
			m_blade = ScanArea("Blade", m_knifeModel.transform, 0f, 0f, m_blood);
			m_tip = ScanArea("Tip", m_knifeModel.transform, 1.5f, 0f, m_fibres, c_uv);
			m_guard = ScanArea("Guard", m_knifeModel.transform, 0f, -1.5f, null);
			m_knifeModel.AddComponent<EvidenceInspectorObject>().SetField("m_itemWithEvidence", m_knifeEvidence)
				.SetField("m_scannableAreasOnObject", new[] { m_handle, m_blade, m_tip, m_guard }.Select(a => a.GetComponent<ScannableArea>()).ToList());
			// m_objectToDisableFromScene hides the scene knife while its model is shown.
			m_knifePoint.SetField("m_evidenceObject", AddInspectionObject<EvidenceInspectionObject>("Knife inspection", m_knife, m_knifeModel)
				.SetField("m_objectToDisableFromScene", m_knife));

			// The drawer, inspected where it is: its hotspot is its scene behaviour, its scratch area its inspection behaviour
			m_drawer = AddTarget("Drawer", 4f, 0.5f);
			m_drawer.transform.position = new Vector3(4f, 0.5f, 12f);
			m_drawerHotspot = Node("Drawer hotspot", m_drawer.transform);
			m_drawerInspection = Node("Drawer inspection", m_drawer.transform);
			m_drawerInspection.transform.position = new Vector3(4f, 0f, 10f);
			m_drawerArea = ScanArea("Scratch area", m_drawerInspection.transform, 0f, 0f, m_scratch);
			m_drawerInspection.AddComponent<EvidenceInspectorObject>().SetField("m_itemWithEvidence", drawerEvidence)
				.SetField("m_scannableAreasOnObject", new List<ScannableArea> { m_drawerArea.GetComponent<ScannableArea>() });
			m_drawerInspection.SetActive(false);
			// The hotspot given as scene logic is switched off for the in-place inspection and
			// back on after.
			m_drawerPoint.SetField("m_evidenceObject", AddInspectionObject<SceneInspectionObject>("Drawer inspection", m_drawer, m_drawerInspection)
				.SetField("m_sceneLogic", new[] { m_drawerHotspot }));

			// The inspector and its UI
			m_uiCamera = Add<Camera>("UI camera");
			m_uiCamera.orthographic = true;
			// An orthographic size of half the screen height makes one world unit one pixel, so UI
			// local positions under the root at x 1000 are pixel offsets from the screen centre.
			m_uiCamera.orthographicSize = Screen.height / 2f;
			m_uiCamera.depth = 1f;
			m_uiCamera.cullingMask = 1 << c_ui;
			m_uiCamera.transform.position = new Vector3(1000f, 0f, -10f);
			m_uiRoot = Node("UI Root", null, 1000f, 0f).transform;
			var controlArea = UI<UISprite>("Control area", m_uiRoot, 0f, 0f, false);
			// The full-screen control area sits at z 5, behind the buttons, and starts inactive.
			Box(controlArea.gameObject, Screen.width, Screen.height).transform.localPosition = new Vector3(0f, 0f, 5f);
			m_uvOverlay = UI<UISprite>("UV overlay", m_uiRoot, 0f, 0f, false).gameObject;
			m_uvLight = Add<Light>("UV light").gameObject;
			m_uvLight.SetActive(false);
			m_light = Add<Light>("Inspection light").gameObject;
			m_light.SetActive(false);
			m_listener = Add<EvidenceInspectorStateListener>("Inspector state").SetField("m_inspectorUIRoot", m_uiRoot)
				.SetField("m_evidenceInspectorCreated", Print("inspector created")).SetField("m_evidenceInspectorDestroyed", Print("inspector destroyed"))
				.SetField("m_UVTurnedOn", Print("UV on")).SetField("m_UVTurnedOff", Print("UV off"));
			m_listener.m_evidenceInspectorUIPrefab = BuildInspectorUI();
			m_listener.gameObject.AddComponent<EvidenceInspectorCloseButtonMonologHack>();
			// Two LayerMasks: the UV mask covers only c_uv, and the inspector mask only
			// c_evidence.
			m_inspector = Add<EvidenceInspector>("Evidence inspector").SetField("m_inspectorStateListener", m_listener)
				.SetField("m_inspectorControlArea", controlArea).SetField("m_scanProgress", m_scanProgress = Add<ScalarProperty>("Scan progress"))
				.SetField("m_evidenceViewCamera", m_objectCamera.gameObject).SetField("m_objectInspectionCamera", m_objectCamera)
				.SetField("m_mainUICamera", m_uiCamera.gameObject.AddComponent<UICamera>())
				.SetField("m_uvOnCullingMask", (LayerMask)(1 << c_uv)).SetField("m_EvidenceInspectorCullingMask", (LayerMask)(1 << c_evidence));
			m_inspector.SetField("m_discoveryProgressStarted", Sound("scan")).SetField("m_discoveryProgressCompleted", Sound("found"))
				.SetField("m_discoveryProgressCancelled", Sound("cancel")).SetField("m_scanCompleteWithNoEvidence", Sound("none"));
			m_inspector.m_lights = new[] { m_light };
			m_inspector.m_UVLIght = m_uvLight.GetComponent<Light>();
			m_inspector.m_uvOverlay = m_uvOverlay;

			var globals = Add<GameSpecificGlobals>("Globals");
			globals.m_cameraManager = cameras;
			globals.m_navigationManager = m_nav;
			globals.m_evidenceInspector = m_inspector;
			globals.m_3dguiManager = monologues;
		}

		private void LoadLevel(Action extra = null)
		{
			Load("Level", () =>
			{
				BuildLevel();
				if (extra != null)
				{
					extra();
				}
			});
			// One second of frames lets the new level start before the test's first input.
			PlayerLoop.Run(1f);
		}

		#endregion

		#region Input

		/// <summary>
		/// The knife model and the buttons are rendered by other cameras than Camera.main, so their
		/// screen points must come through those cameras.
		/// </summary>
		private static Vector2 Through(Camera camera, GameObject go)
		{
			return camera.WorldToScreenPoint(go.transform.position);
		}

		/// <summary>
		/// The two-second default wait lets camera moves and UI animations finish.
		/// </summary>
		private void Tap(Vector2 point, float wait = 2f)
		{
			Mouse(point, true);
			Mouse(point, false);
			PlayerLoop.Run(wait);
		}

		/// <summary>
		/// Taps the item in the scene (its info panel is requested and its point unlocks), then again to go to its point.
		/// </summary>
		private void Inspect(GameObject item)
		{
			// The first tap is followed by only 0.1 seconds before the second.
			Tap(ScreenPointOf(item), 0.1f);
			Tap(ScreenPointOf(item));
		}

		private void Hold(Vector2 point, float seconds)
		{
			Mouse(point, true);
			PlayerLoop.Run(seconds);
			Mouse(point, false);
		}

		private static void PinchOut()
		{
			var centre = new Vector2(512f, 700f);
			for (int step = 0; step <= 5; step++)
			{
				// The gap closes from 400 to 100 px in five steps of 60, about the point (512,
				// 700).
				float gap = Mathf.Lerp(400f, 100f, step / 5f);
				Input.SetTouch(0, centre - new Vector2(gap * 0.5f, 0f));
				Input.SetTouch(1, centre + new Vector2(gap * 0.5f, 0f));
				PlayerLoop.Step();
			}
			Input.EndTouch(0);
			Input.EndTouch(1);
			// Two seconds cover the 0.3-second close animation that ends in CloseUI.
			PlayerLoop.Run(2f);
		}

		/// <summary>
		/// After the close animation this is expected to be null.
		/// </summary>
		private EvidenceInspectorUI OpenUI
		{
			get { return m_listener.InspectorUI; }
		}

		private void AssertCameraAt(CameraPointBehaviour point)
		{
			Assert.Same(point, m_nav.CurrentCameraPoint);
			// The camera must be within 0.01 units of the point's view transform.
			Assert.True(Vector3.Distance(point.CameraTransform.transform.position, m_camera.transform.position) < 0.01f, "camera at " + point.name);
		}

		#endregion

		[Fact]
		public void ArrivingAtTheKnifesPointShowsItsModelWhichADragTurnsAndAPinchOrTheCloseButtonPutsBack()
		{
			LoadLevel();

			// One tap on the knife leaves the camera at A; the second moves it to the knife's
			// point.
			Tap(ScreenPointOf(m_knife));
			AssertCameraAt(m_a);
			Tap(ScreenPointOf(m_knife));

			AssertCameraAt(m_knifePoint);
			Assert.True(m_inspector.isOpen);
			Assert.True(m_knifeModel.activeSelf && m_light.activeSelf);
			Assert.False(m_knife.activeSelf);
			Assert.Equal(1 << c_evidence, m_objectCamera.cullingMask);
			// 0 of 3 counts the knife's three pieces of evidence.
			Assert.Equal("Evidence found: 0 of 3", OpenUI.transform.FindChild("Discovered").GetComponent<UILabel>().text);
			var turned = m_knifeModel.transform.rotation;
			// A 200 px drag made over ten frames is expected to turn the model by 80 to 100
			// degrees.
			var from = new Vector2(100f, 100f);
			Mouse(from, true);
			for (int step = 1; step <= 10; step++)
			{
				Mouse(from + new Vector2(20f * step, 0f), true);
			}
			Mouse(from + new Vector2(200f, 0f), false);
			Assert.InRange(Quaternion.Angle(turned, m_knifeModel.transform.rotation), 80f, 100f);

			PinchOut();

			Assert.False(m_inspector.isOpen);
			Assert.True(OpenUI == null);
			Assert.True(m_knife.activeSelf && !m_knifeModel.activeSelf && !m_light.activeSelf);
			Assert.Equal(0, m_objectCamera.cullingMask);
			AssertCameraAt(m_a);

			Inspect(m_knife);
			Assert.True(m_inspector.isOpen);
			Tap(Through(m_uiCamera, OpenUI.CloseButton.gameObject));

			Assert.False(m_inspector.isOpen);
			Assert.True(m_knife.activeSelf && !m_knifeModel.activeSelf);
			AssertCameraAt(m_a);
			// Each open and close of the inspector prints one created and one destroyed line.
			Assert.Equal(new[] { "inspector created", "inspector destroyed", "inspector created", "inspector destroyed" },
				Logged.FindAll(line => line.StartsWith("inspector ")));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheDrawerIsInspectedInPlaceThroughTheSceneCameraUntilAPinchOut()
		{
			LoadLevel();
			// The drawer is inspected through the scene camera, so its event receiver mask narrows
			// to the evidence layer while open and returns to -1 after.
			var events = m_camera.GetComponent<UICamera>();

			Inspect(m_drawer);

			AssertCameraAt(m_drawerPoint);
			Assert.True(m_inspector.isOpen && m_drawerInspection.activeSelf);
			Assert.False(m_drawerHotspot.activeSelf || m_knifeModel.activeSelf || m_light.activeSelf);
			Assert.Equal(1 << c_evidence, (int)events.eventReceiverMask);
			// For an in-place inspection the object camera is moved onto the scene camera.
			Assert.Equal(m_camera.transform.position, m_objectCamera.transform.position);
			Hold(ScreenPointOf(m_drawerArea), 3f);
			Assert.True(m_scratch.IsDiscovered);
			PlayerLoop.Run(2f);

			PinchOut();

			Assert.False(m_inspector.isOpen || m_drawerInspection.activeSelf);
			Assert.True(m_drawerHotspot.activeSelf && m_drawer.activeSelf);
			Assert.Equal(-1, (int)events.eventReceiverMask);
			AssertCameraAt(m_a);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ClosingWhileAHoldTurnsIntoAScanLeavesNoScanRunningAndAPointWithoutAnObjectIsVisitedPlainly()
		{
			// Clearing the knife point's evidence object makes that point a plain camera stop.
			LoadLevel(() => m_knifePoint.SetField("m_evidenceObject", null));
			Inspect(m_drawer);
			// The finger rests on the scratch area for 0.1 seconds; a second finger then presses
			// the close button, and the first stays down a second longer, long enough to become a
			// scan if one still ran.
			Input.SetTouch(0, ScreenPointOf(m_drawerArea));
			PlayerLoop.Run(0.1f);
			Input.SetTouch(1, Through(m_uiCamera, OpenUI.CloseButton.gameObject));
			PlayerLoop.Step();
			Input.EndTouch(1);
			PlayerLoop.Run(1f);
			Input.EndTouch(0);
			PlayerLoop.Run(2f);

			Assert.False(m_inspector.isOpen);
			AssertCameraAt(m_a);
			int scanning = 0;
			// The handler is added only after closing, so any count means a scan still running.
			m_inspector.ScanInProgress += () => scanning++;
			PlayerLoop.Run(1f);
			Assert.Equal(0, scanning);
			Tap(ScreenPointOf(m_knifePoint.gameObject));
			AssertCameraAt(m_knifePoint);
			Assert.Empty(Errors);
		}

		private string ScanResult()
		{
			return OpenUI.GetComponentInChildren<EvidenceUploadingUIObject>().transform.FindChild("Message").GetComponent<UILabel>().text;
		}

		private List<float> Bullets()
		{
			return OpenUI.transform.FindChild("Bullets").Cast<Transform>().Select(bullet => bullet.localPosition.y).ToList();
		}

		[Fact]
		public void HoldingOnAnAreaScansItListingItsEvidenceWhileAnEmptyAreaFindsNothingAndLettingGoEarlyCancels()
		{
			LoadLevel();
			var progress = new List<float>();
			Inspect(m_knife);
			// Subscribing after Inspect counts only the scans that follow.
			m_scanProgress.PropertyChanged += progress.Add;

			Hold(Through(m_objectCamera, m_handle), 3f);

			Assert.True(m_prints.IsDiscovered);
			Assert.Equal("Evidence sent to the lab", ScanResult());
			Assert.Equal(1f, progress.Last());
			// A full scan reports more than ten values, never decreasing, ending at 1.
			Assert.True(progress.Count > 10 && progress.SequenceEqual(progress.OrderBy(p => p)));
			PlayerLoop.Run(2f);
			Assert.Null(OpenUI.GetComponentInChildren<EvidenceUploadingUIObject>());

			// A 1-second hold ends early, so no upload object appears and the cancel sound plays.
			Hold(Through(m_objectCamera, m_blade), 1f);
			Assert.Null(OpenUI.GetComponentInChildren<EvidenceUploadingUIObject>());
			Hold(Through(m_objectCamera, m_guard), 3f);
			Assert.Equal("Nothing found", ScanResult());
			PlayerLoop.Run(2f);
			Hold(Through(m_objectCamera, m_handle), 3f);
			// Scanning found evidence again shows "Already found" and plays "none", the fourth
			// sound pair in the list below.
			Assert.Equal("Already found", ScanResult());
			PlayerLoop.Run(2f);
			Assert.False(m_blood.IsDiscovered);
			Hold(Through(m_objectCamera, m_blade), 3f);
			PlayerLoop.Run(2f);
			// Discover marks the fibres found without a scan, still counting toward 3 of 3.
			m_fibres.Discover();

			Assert.True(m_blood.IsDiscovered);
			// Three bullets, one per piece found, are placed 40 units apart.
			Assert.Equal(new[] { 0f, -40f, -80f }, Bullets());
			Assert.Equal("Evidence found: 3 of 3", OpenUI.transform.FindChild("Discovered").GetComponent<UILabel>().text);
			Assert.True(OpenUI.transform.FindChild("Fully examined").gameObject.activeSelf);
			Assert.Equal("scan found scan cancel scan none scan none scan found",
				string.Join(" ", Logged.Where(line => line.StartsWith("Fabric: ")).Select(line => line.Substring(8))));
			Assert.Empty(Errors);
		}

		[Fact]
		public void UVModeLightsTheItemShowingEvidenceOnlyUVRevealsAndOffPutsTheLightsBack()
		{
			LoadLevel();
			Inspect(m_knife);
			var uvOn = Through(m_uiCamera, OpenUI.transform.FindChild("UV on").gameObject);

			// Without UV the tip on c_uv yields nothing.
			Hold(Through(m_objectCamera, m_tip), 3f);
			Assert.False(m_fibres.IsDiscovered);
			Tap(uvOn);
			Assert.True(m_uvOverlay.activeSelf && m_uvLight.activeSelf);
			// UV mode adds the c_uv layer to the object camera's evidence mask.
			Assert.Equal(1 << c_evidence | 1 << c_uv, m_objectCamera.cullingMask);
			Hold(Through(m_objectCamera, m_blade), 3f);
			Hold(Through(m_objectCamera, m_tip), 3f);
			Assert.True(m_fibres.IsDiscovered);
			// The blade's blood is expected to stay hidden while UV mode is on.
			Assert.False(m_blood.IsDiscovered);
			PlayerLoop.Run(2f);
			// The same point now hits "UV off", since both buttons share it.
			Tap(uvOn);

			Assert.False(m_uvOverlay.activeSelf || m_uvLight.activeSelf);
			Assert.Equal(1 << c_evidence, m_objectCamera.cullingMask);
			Hold(Through(m_objectCamera, m_blade), 3f);
			Assert.True(m_blood.IsDiscovered);
			Assert.Equal(new[] { "UV on", "UV off" }, Logged.FindAll(line => line.StartsWith("UV ")));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheInspectorsStatesReachTheTutorialHooksThePinchHintAndTheMonologuesCloseButton()
		{
			ManualInteraction allowHint = null, stopHint = null, monologue = null;
			LoadLevel(() =>
			{
				// An item marked as a hand makes the label read "Fingerprints found" and raises
				// LookingAtHand.
				m_knifeEvidence.isHand = true;
				var allow = new Belviro.Core.RuntimeIdentity();
				var stop = new Belviro.Core.RuntimeIdentity();
				m_listener.SetField("m_allowAutoPinchHintReactions", new List<RuntimeIDReaction> { new RuntimeIDReaction { m_reaction = allow } })
					.SetField("m_stopAutoPinchHintReactions", new List<RuntimeIDReaction> { new RuntimeIDReaction { m_reaction = stop } });
				allowHint = Add<ManualInteraction>("Allow hint");
				Print("hint allowed").SetField("m_trigger", allowHint).gameObject.AddComponent<Belviro.Core.ClaimRuntimeIdentity>().SetField("m_runtimeResolved", allow);
				stopHint = Add<ManualInteraction>("Stop hint");
				Print("hint stopped").SetField("m_trigger", stopHint).gameObject.AddComponent<Belviro.Core.ClaimRuntimeIdentity>().SetField("m_runtimeResolved", stop);
				monologue = Add<ManualInteraction>("Monologue");
				Add<Show3DObjectReaction>("Show monologue").SetField("m_trigger", monologue).SetField("m_object", Node("Monologue", null));
			});
			int hands = 0;
			// Subscribing before Inspect lets the handler set TutorialIsOverriding on the new UI
			// before the pinch hint delay runs out.
			m_listener.InspectorCreated += ui =>
			{
				ui.TutorialIsOverriding = true;
				ui.LookingAtHand += seen => hands++;
			};
			m_prints.Discover();
			m_blood.Discover();
			m_fibres.Discover();

			Inspect(m_knife);
			var left = OpenUI.transform.FindChild("Pinch left");
			// Three seconds pass the 2-second m_secondsBeforePinch, yet the overriding tutorial
			// keeps both pinch parents empty.
			PlayerLoop.Run(3f);
			Assert.Equal(1, hands);
			Assert.Equal("Fingerprints found: 3 of 3", OpenUI.transform.FindChild("Discovered").GetComponent<UILabel>().text);
			Assert.Empty(left);
			OpenUI.TutorialIsOverriding = false;
			allowHint.Fire();
			PlayerLoop.Run(1f);
			// Stopping one second after allowing leaves no hint after two more seconds.
			stopHint.Fire();
			PlayerLoop.Run(2f);
			Assert.Empty(left);
			allowHint.Fire();
			PlayerLoop.Run(3f);
			// Once allowed for three seconds, one hint is placed at each pinch parent's position.
			Assert.Equal(left.position, left.Cast<Transform>().Single().position);
			Assert.Single(OpenUI.transform.FindChild("Pinch right").Cast<Transform>());

			var closeButton = OpenUI.CloseButton.gameObject;
			// Showing the 3D monologue hides the close button, and a tap elsewhere brings it back.
			monologue.Fire();
			PlayerLoop.Step();
			Assert.False(closeButton.activeSelf);
			Tap(new Vector2(100f, 100f));
			Assert.True(closeButton.activeSelf);
			Tap(Through(m_uiCamera, closeButton));
			Assert.False(m_inspector.isOpen);
			Assert.Empty(Errors);
		}
	}
}
