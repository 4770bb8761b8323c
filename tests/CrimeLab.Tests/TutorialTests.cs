/*
 * Tests the tutorial system in small levels built by LoadLevel: a main camera, navigation points
 * A-B-C, a UI camera whose UI root holds the TutorialSystem, and "Begin" and "Finish" triggers,
 * plus extras for the feature under test. Objects are linked through RuntimeIdentity values that
 * ClaimRuntimeIdentity fills when each object starts, so tutorials, fragments and listeners hold
 * identities, not direct references. Tests act by firing triggers, tapping points and pressing
 * message buttons through Dismiss. Most of them load the level again to check that a finished
 * tutorial does not repeat, relying on the save slots booted once in the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Network.Analytics;
using CrimeLab.Investigation;
using CrimeLab.Investigation.ClueMatcher;
using CrimeLab.Investigation.EvidencePanel;
using CrimeLab.Tutorial;
using UnityEngine;
using Xunit;
using CaseFile = CrimeLab.Investigation.Investigation;

namespace CrimeLab.Tests
{
	/// <summary>
	/// A level seen along +z with navigation points A (start) - B - C in a row, an orthographic UI camera whose UI root holds the
	/// tutorial system, and two triggers whose reactions start and finish the tutorials.
	/// </summary>
	public class TutorialTests : GameTest
	{
		/// <summary>
		/// Unity's built-in UI layer; UI() puts every widget on it and the UI camera renders only
		/// it.
		/// </summary>
		private const int c_uiLayer = 5;

		private Camera m_camera, m_uiCamera;
		private NavigationManager m_nav;
		private NavigationPointBehaviour m_a, m_b, m_c;
		private TutorialSystem m_tutorials;
		private Transform m_uiRoot, m_prefabs;
		private GameSpecificGlobals m_globals;
		private ManualInteraction m_begin, m_finish;
		/// <summary>
		/// Tutorials and sets start or complete on these identities of the Begin and Finish
		/// reactions.
		/// </summary>
		private RuntimeIdentity m_beginId, m_finishId;
		/// <summary>
		/// Set only by AddInspector; the evidence panel test claims it as the listener's factor.
		/// </summary>
		private EvidenceInfoListener m_evidenceInfo;

		public TutorialTests()
		{
			// Save slots and shared services are booted once, before any level, so state saved by
			// one load is seen by the next.
			BootSaveSlots(() =>
			{
				Add<LocalisationBehaviour>("Localisation");
				Add<TelemetryManager>("Telemetry");
				AddGestures();
			});
		}

		#region The level

		/// <summary>
		/// Every field is assigned again on each call, so after a reload they point at the new
		/// level's objects.
		/// </summary>
		private void LoadLevel(Action extras)
		{
			Load("Level", () =>
			{
				m_camera = AddCamera();
				Add<GenericEventHandler>("Events");
				var cameras = Add<CameraManager>("Cameras");
				cameras.m_mainCamera = m_camera;
				// -1 has every bit set, so camera control is allowed on all screens.
				cameras.CameraControlScreenMask = -1;
				m_nav = Add<NavigationManager>("Navigation");
				// A at the origin, B at (-3, 0, 10) and C at (1, 0, 20), all ahead of the camera
				// along +z.
				m_a = AddPoint<NavigationPointBehaviour>("A", m_nav.transform, new Vector3(0f, 0f, 0f), 1f);
				m_b = AddPoint<NavigationPointBehaviour>("B", m_nav.transform, new Vector3(-3f, 0f, 10f), 1f);
				m_c = AddPoint<NavigationPointBehaviour>("C", m_nav.transform, new Vector3(1f, 0f, 20f), 1f);
				// Links run A-B and B-C both ways with none between A and C, so C can only be
				// reached through B.
				m_a.AccessPoints.Add(m_b);
				m_b.AccessPoints.AddRange(new CameraPointBehaviour[] { m_a, m_c });
				m_c.AccessPoints.Add(m_b);
				m_nav.m_startNavigationPoint = m_a;
				m_globals = Add<GameSpecificGlobals>("Globals");
				m_globals.m_cameraManager = cameras;
				m_globals.m_navigationManager = m_nav;

				m_uiCamera = Add<Camera>("UI Camera");
				m_uiCamera.orthographic = true;
				m_uiCamera.depth = 1f;
				// 1 << 5 is 32, the mask for the UI layer alone.
				m_uiCamera.cullingMask = 1 << c_uiLayer;
				// The UI camera and root sit at x 1000, away from the level.
				m_uiCamera.transform.position = new Vector3(1000f, 0f, -10f);
				m_uiCamera.gameObject.AddComponent<UICamera>();
				m_uiRoot = new GameObject("UI Root").transform;
				m_uiRoot.position = new Vector3(1000f, 0f, 0f);
				// At scale 0.01 a widget at local y 300 lies 3 world units above the root.
				m_uiRoot.localScale = Vector3.one * 0.01f;
				// The system gets both cameras, so it can map a level position seen by the main
				// camera onto the UI, as the inventory test checks.
				m_tutorials = UI<TutorialSystem>("Tutorials", m_uiRoot, 0f, 0f).SetField("m_camera", m_camera).SetField("m_uiCamera", m_uiCamera);
				m_prefabs = new GameObject("Prefabs").transform;
				// The prefab root is inactive, so templates built under it never run themselves.
				m_prefabs.gameObject.SetActive(false);

				m_beginId = Reacting("Begin", out m_begin);
				m_finishId = Reacting("Finish", out m_finish);
				// Runs inside Load after the standard pieces exist, so extras can use m_nav,
				// m_globals, m_uiRoot and the identities.
				extras();
			});
			// One second of loop time lets every Start run and every identity be claimed before
			// the test acts.
			PlayerLoop.Run(1f);
		}

		/// <summary>
		/// Places the component on the UI layer at local (x, y) under the parent, with unit local
		/// scale so its size follows the parent's.
		/// </summary>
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
			// The same instance is handed to ClaimRuntimeIdentity and returned, so any field set
			// to it refers to this object once it has started.
			component.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", identity);
			return identity;
		}

		/// <summary>
		/// A reaction, known by its identity, to a trigger the test fires.
		/// </summary>
		private static RuntimeIdentity Reacting(string name, out ManualInteraction trigger)
		{
			trigger = Add<ManualInteraction>(name);
			// The reaction logs the trigger's name when it runs, and its identity is what
			// tutorials and sets wait on.
			return Claim(trigger.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", trigger).SetField("m_text", name));
		}

		/// <summary>
		/// A tutorial that completes when the reaction of that identity completes.
		/// </summary>
		private static InteractiveTutorial Tutorial(string name, RuntimeIdentity completeWhen)
		{
			// The tutorial completes at the moment its chosen reaction completes.
			return Add<InteractiveTutorial>(name).SetField("m_completeReaction", completeWhen)
				.SetField("m_completeMoment", Reaction.Moment.COMPLETION);
		}

		private static T Fragment<T>(InteractiveTutorial tutorial, Component affected) where T : InteractiveTutorialFragment
		{
			var fragment = new GameObject(typeof(T).Name).AddComponent<T>();
			fragment.transform.parent = tutorial.transform;
			// With no affected component, m_affectedObject stays unset, as for the fragments that
			// act on the whole game.
			return affected == null ? fragment : fragment.SetField("m_affectedObject", Claim(affected));
		}

		private static InteractiveTutorialSet Set(RuntimeIdentity startWhen, params InteractiveTutorial[] tutorials)
		{
			// The set starts its tutorials, in array order, when the startWhen reaction runs.
			return Add<InteractiveTutorialSet>("Tutorial Set").SetField("m_startWhen", startWhen).SetField("m_tutorials", tutorials);
		}

		/// <summary>
		/// A message whose box has its text, a button and the button's label.
		/// </summary>
		private ScriptedMessage Message(string text, ScriptedMessage.Continuation continuation)
		{
			// The box is built under the inactive prefab root and only shows when the system
			// spawns it for the message.
			var box = UI<TutorialMessage>("Message box", m_prefabs, 0f, 0f);
			box.SetField("m_text", UI<UILabel>("Text", box.transform, 0f, 0f));
			var button = UI<UIButton>("Button", box.transform, 0f, -50f);
			// A 100 by 40 collider in local units, so a press at the button's centre hits it.
			button.gameObject.AddComponent<BoxCollider>().size = new Vector3(100f, 40f, 0f);
			box.SetField("m_button", button)
				.SetField("m_buttonText", UI<UILabel>("Label", button.transform, 0f, 0f));
			var message = new ScriptedMessage().SetField("m_text", text).SetField("m_continuation", continuation).SetField("m_prefab", box);
			message.name = text;
			return message;
		}

		private static List<TutorialSystem.MessageAtLocation> Messages(RuntimeIdentity location, params ScriptedMessage[] messages)
		{
			// One entry per message, all at the same location and in the given order.
			return messages.Select(m => new TutorialSystem.MessageAtLocation { m_location = location, m_message = m }).ToList();
		}

		/// <summary>
		/// The text and button of the message box showing (null if none), after pressing its button.
		/// </summary>
		private string Dismiss()
		{
			var box = UnityEngine.Object.FindObjectOfType<TutorialMessage>();
			if (box == null)
			{
				return null;
			}
			// The labels are read before the press, which may remove the box; labels[0] is the
			// text and labels[1] the button's label, since the text is the box's first child.
			var labels = box.GetComponentsInChildren<UILabel>();
			// The button's world position is turned into a screen point through the UI camera for
			// the simulated press and release.
			Vector2 button = m_uiCamera.WorldToScreenPoint(box.GetComponentInChildren<UIButton>().transform.position);
			Mouse(button, true);
			Mouse(button, false);
			PlayerLoop.Run(0.2f);
			// For example "Tutorial_Inventory_Items NEXT": the message text and the label the
			// continuation gives the button.
			return labels[0].text + " " + labels[1].text;
		}

		private static void Fire(ManualInteraction trigger)
		{
			trigger.Fire();
			// 0.2 seconds lets the reactions run.
			PlayerLoop.Run(0.2f);
		}

		private void Tap(Component point)
		{
			Click(point.gameObject);
			// 2 seconds lets a camera move finish before the test checks where it ended.
			PlayerLoop.Run(2f);
		}

		#endregion

		/// <summary>
		/// The first tutorial dims the button and blocks saving, the second moves the marker and
		/// reports completion through a reaction driver; a reload mid-set must resume at the
		/// second.
		/// </summary>
		[Fact]
		public void ASetRunsItsTutorialsInOrderAppliesTheirFragmentsWhileTheyRunAndALevelLeftAtOnceResumesAtTheNextOne()
		{
			UISprite button = null;
			Transform marker = null, spot = null;
			ManualInteraction finishFirst = null;
			Action level = () =>
			{
				button = Add<UISprite>("Button");
				button.gameObject.AddComponent<BoxCollider>();
				marker = new GameObject("Marker").transform;
				spot = new GameObject("Spot").transform;
				spot.localPosition = new Vector3(2f, 3f, 0f);
				var first = Tutorial("First", Reacting("Finish First", out finishFirst));
				Fragment<DisableSpriteTutorialFragment>(first, button);
				Fragment<DisableSavingTutorialFragment>(first, null);
				var second = Tutorial("Second", m_finishId);
				Fragment<SetPositionTutorialFragment>(second, marker).SetField("m_position", Claim(spot));
				second.gameObject.AddComponent<InteractiveTutorialReactionDriver>().SetField("m_tutorial", second)
					.SetField("m_completed", second.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_text", "second done"));
				Set(m_beginId, first, second);
			};
			LoadLevel(level);
			// Finishing the first before the set has started changes nothing, so the button stays
			// at full alpha.
			Fire(finishFirst);
			Assert.Equal(1f, button.alpha);

			Fire(m_begin);
			// A second Begin does not restart the set; while the first runs the button is at half
			// alpha with its collider off and the marker has not moved.
			Fire(m_begin);
			Assert.Equal(0.5f, button.alpha);
			Assert.False(button.collider.enabled);
			Assert.Equal(Vector3.zero, marker.localPosition);
			// Completing the first releases its fragments and starts the second, which moves the
			// marker onto the spot.
			Fire(finishFirst);
			Assert.Equal(1f, button.alpha);
			Assert.True(button.collider.enabled);
			Assert.Equal(spot.localPosition, marker.localPosition);

			LoadLevel(level);
			// Right after the reload, before Begin fires again, the second tutorial already holds
			// the marker at the spot and the first's dimming is gone.
			Assert.Equal(spot.localPosition, marker.localPosition);
			Assert.Equal(1f, button.alpha);
			Fire(m_begin);
			Fire(finishFirst);
			Fire(m_finish);
			// Completing the second puts the marker back at zero.
			Assert.Equal(Vector3.zero, marker.localPosition);
			Assert.Contains("second done", Logged);
			// A second Globals object must leave the first as GameGlobals without logging an
			// error.
			Add<GameSpecificGlobals>("Globals");
			PlayerLoop.Step();
			Assert.Same(m_globals, GameSpecificGlobals.GameGlobals);
			Assert.Empty(Errors);
		}

		/// <summary>
		/// One tutorial holds every kind of restriction and guide; the checks before Finish show
		/// each one held, the checks after show what each leaves behind.
		/// </summary>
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
				// B starts locked while the limit fragment names B.
				m_b.SetField("m_isLocked", true);
				var tutorial = Tutorial("Guide", m_finishId);
				Fragment<LimitCameraPointsTutorialFragment>(tutorial, m_nav).SetField("m_cameraPoint", Claim(m_b));
				Fragment<StopPinchNavigationTutorialFragment>(tutorial, m_nav);
				Fragment<MoveForwardTutorialFragment>(tutorial, null).SetField("m_cameraPoint", Claim(m_c));
				Fragment<DisableSavingTutorialFragment>(tutorial, null);
				Fragment<DisableScanningDelayTutorialFragment>(tutorial, null);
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
				// The child starts inactive; the pulse fragment is expected to switch it on while
				// the tutorial runs and off again after.
				pulse.AddComponent<InteractiveTutorialFragment>();
				pulse.SetActive(false);
				Fragment<PulseSpriteTutorialFragment>(tutorial, pulsing.transform);
				Set(m_beginId, tutorial);
				save = Add<ManualInteraction>("Save");
				save.gameObject.AddComponent<SaveCaptureReaction>().SetField("m_trigger", save);
			});
			// Read before any firing, so the capture checks look at this slot.
			var slot = SingletonManager.Get<GameDataStoreManager>().CurrentSlot;

			Fire(m_begin);
			Tap(m_c);
			// Tapping C from A leaves the camera at A, while the next tap moves to the locked B.
			Assert.Same(m_a, m_nav.CurrentCameraPoint);
			Tap(m_b);
			Assert.Same(m_b, m_nav.CurrentCameraPoint);
			Assert.False(m_nav.CanPinch);
			Fire(save);
			// While saving is blocked, the save trigger leaves no capture for "Level"; one exists
			// after the tutorial completes.
			Assert.False(slot.Data.m_sceneCaptures.ContainsKey("Level"));
			Assert.False(area.enabled);
			// scanDelay is static: 0 during the tutorial and 0.3 after it.
			Assert.Equal(0f, ScannableArea.scanDelay);
			Assert.False(uv.enabled);
			// "(Clone)" is the name Unity gives an instantiated copy, so the arrow was spawned
			// under the claimed parent.
			Assert.Equal("Arrow(Clone)", symbolParent.Cast<Transform>().Single().name);
			Assert.True(pulse.activeSelf);

			Fire(m_finish);
			Tap(m_c);
			Assert.Same(m_c, m_nav.CurrentCameraPoint);
			Assert.True(m_nav.CanPinch);
			Assert.True(slot.Data.m_sceneCaptures.ContainsKey("Level"));
			Assert.True(area.enabled);
			Assert.Equal(0.3f, ScannableArea.scanDelay);
			// The UV collider is expected to stay disabled after completion too.
			Assert.False(uv.enabled);
			Assert.Empty(symbolParent.Cast<Transform>());
			Assert.False(pulse.activeSelf);
			Assert.Empty(Errors);
		}
		/// <summary>
		/// The inventory and its UI under the UI root, with a model in the scene for each item that gives it when clicked.
		/// </summary>
		private InventoryStateListener AddInventory(params GameObject[] models)
		{
			var prefab = new GameObject("Inventory Item");
			prefab.transform.parent = m_prefabs;
			prefab.AddComponent<Animation>();
			// Each inventory slot shows a texture with a collider, so it can be tapped.
			UI<UITexture>("Texture", prefab.transform, 0f, 0f).gameObject.AddComponent<BoxCollider>();
			var box = UI<InventoryItemDescriptionBox>("Description Box", m_prefabs, 0f, 0f);
			box.m_icon = UI<UITexture>("Icon", box.transform, 0f, 0f);
			box.m_description = UI<UILabel>("Description", box.transform, 0f, 0f);
			var listener = UI<InventoryStateListener>("Inventory UI", m_uiRoot, 0f, 0f);
			// The peek button sits at local x -300 and starts inactive.
			var peek = UI<UIButton>("Peek Button", listener.transform, -300f, 0f);
			peek.gameObject.AddComponent<Animation>();
			peek.gameObject.SetActive(false);
			// The close reaction logs "inventory closed", which the tests count.
			listener.SetField("m_inventoryPeekButton", peek).SetField("m_inventorySlideAnimation", listener.gameObject.AddComponent<Animation>())
				.SetField("m_inventoryDestroyed", Add<PrintToConsoleReaction>("Closed").SetField("m_text", "inventory closed"));

			var items = new List<InventoryItem>();
			m_globals.m_inventoryManager = Add<InventoryManager>("Inventory");
			m_globals.m_inventoryManager.GetComponent<InventoryItemView>().SetField("m_inventoryItemPrefab", prefab)
				.SetField("m_inventoryItemSpawnPoint", UI<UIWidget>("Slots", m_uiRoot, 0f, 300f)).SetField("m_descBoxPrefab", box)
				.SetField("m_itemBoxDescRoot", UI<UIWidget>("Descriptions", m_uiRoot, 0f, -300f).transform);
			foreach (var model in models)
			{
				// One item per model, named after the model and given a new 64 by 64 texture.
				var item = new InventoryItem { m_itemTexture = new Texture2D(64, 64) };
				item.name = model.name;
				items.Add(item);
				// Clicking a model picks its item up after 0.1 seconds.
				var pickup = model.AddComponent<InventoryObject>().SetField("m_items", new List<InventoryItem>())
					.SetField("m_objectToPickup", model).SetField("m_timeBeforePickup", 0.1f);
				pickup.m_item = item;
				pickup.m_pickupInteraction = model.AddComponent<ClickInteraction>();
			}
			// The persistent inventory refers to the same list of items built above.
			m_globals.m_inventoryManager.SetField("m_persistentInvReference", new PersistentInventoryData().SetField("m_items", items));
			return listener;
		}

		/// <summary>
		/// Picking up the first item opens the inventory and a two-message tutorial at the spot;
		/// after a reload another pickup shows none.
		/// </summary>
		[Fact]
		public void TheInventoryTutorialShowsItsMessagesAtTheirPlaceTheFirstTimeTheInventoryOpensWithItemsAndNotAfterAReload()
		{
			GameObject key = null, fuse = null, spot = null;
			Action level = () =>
			{
				key = AddTarget("Key", -3f, -3f);
				// The models are moved to z 8, in front of the camera.
				key.transform.position = new Vector3(-3f, -3f, 8f);
				fuse = AddTarget("Fuse", 3f, -3f);
				fuse.transform.position = new Vector3(3f, -3f, 8f);
				spot = new GameObject("Spot");
				spot.transform.position = new Vector3(2f, 1f, 8f);
				var inventory = AddInventory(key, fuse);
				m_tutorials.gameObject.AddComponent<InventoryTutorialListener>().SetField("m_evidenceInspectorFactor", Claim(inventory))
					.SetField("m_tutorialMessages", Messages(Claim(spot.transform),
						Message("Tutorial_Inventory_Items", ScriptedMessage.Continuation.NEXT), Message("Tutorial_Inventory_Drag", ScriptedMessage.Continuation.DONE)));
			};
			LoadLevel(level);

			Click(key);
			PlayerLoop.Run(0.5f);
			var box = UnityEngine.Object.FindObjectOfType<TutorialMessage>();
			// The spot's viewport point through the main camera must match the box's through the
			// UI camera within 0.001.
			Vector2 expected = m_camera.WorldToViewportPoint(spot.transform.position), shown = m_uiCamera.WorldToViewportPoint(box.transform.position);
			Assert.True((expected - shown).magnitude < 0.001f, "shown at " + shown + ", not " + expected);
			// While the messages show, tapping B leaves the camera at A and the inventory has
			// closed once.
			Tap(m_b);
			Assert.Same(m_a, m_nav.CurrentCameraPoint);
			Assert.Single(Logged, "inventory closed");
			Assert.Equal("Tutorial_Inventory_Items NEXT", Dismiss());
			Assert.Equal("Tutorial_Inventory_Drag DONE", Dismiss());
			Assert.Null(Dismiss());
			// After the last message the inventory closes a second time, and navigation works
			// again.
			Assert.Equal(2, Logged.Count(line => line == "inventory closed"));
			Tap(m_b);
			Assert.Same(m_b, m_nav.CurrentCameraPoint);

			LoadLevel(level);
			Click(fuse);
			PlayerLoop.Run(0.5f);
			Assert.Null(Dismiss());
			// Two items: the key from before the reload plus the fuse.
			Assert.Equal(2, m_globals.m_inventoryManager.InventoryCount);
			Assert.Empty(Errors);
		}
		[Fact]
		public void TheQuestionTutorialShowsWhenAToastFirstBringsAQuestionAndNotAfterAReload()
		{
			ManualInteraction raiseFirst = null, raiseSecond = null;
			Action level = () =>
			{
				// CaseFile is this file's alias for the Investigation class.
				var investigation = Add<CaseFile>("Investigation");
				var clues = new GameObject("Clues");
				var clue = new GameObject("Print").AddComponent<Clue>().SetField("m_spriteName", "Print");
				clue.transform.parent = clues.transform;
				var questions = new GameObject("Questions");
				// Two questions share the single clue, each raised by its own trigger's reaction.
				foreach (var question in new[] { Reacting("Raise first", out raiseFirst), Reacting("Raise second", out raiseSecond) })
				{
					new GameObject("Question").AddComponent<Question>().SetField("m_clues", new List<Clue> { clue })
						.SetField("m_raisedUponRuntime", question).transform.parent = questions.transform;
				}
				var atlas = Add<UIAtlas>("Clue icons");
				// The atlas holds a sprite named like the clue's m_spriteName.
				atlas.spriteList = new List<UISpriteData> { new UISpriteData { name = "Print" } };
				investigation.SetField("m_itemsRoot", new GameObject("Items")).SetField("m_cluesRoot", clues).SetField("m_questionsRoot", questions)
					.SetField("m_deductionsRoot", new GameObject("Deductions")).SetField("m_deductionMapPrefab", new GameObject("Map"))
					.SetField("m_clueIconAtlas", atlas).SetField("m_crackedItReaction", Add<PrintToConsoleReaction>("Cracked it"));

				var toast = UI<MultiToast>("Toast", m_prefabs, 0f, 0f);
				toast.gameObject.AddComponent<Animation>();
				toast.SetField("m_grid", UI<UIGrid>("Grid", toast.transform, 0f, 0f)).SetField("m_title", UI<UILabel>("Title", toast.transform, 0f, 0f))
					.SetField("m_background", UI<BoxCollider>("Background", toast.transform, 0f, 0f))
					.SetField("m_questionPrefab", UI<UIWidget>("Question icon", m_prefabs, 0f, 0f));
				var toasts = Add<ClueDiscoveryToastListener>("Toasts").SetField("m_spawnPoint", UI<UIWidget>("Toast spot", m_uiRoot, 0f, 400f).transform)
					.SetField("m_multiToastPrefab", toast);
				// The toast listener's identity serves both as the tutorial's factor and as the
				// message location.
				m_tutorials.gameObject.AddComponent<QuestionDiscoveryTutorialListener>().SetField("m_evidenceInspectorFactor", Claim(toasts))
					.SetField("m_tutorialMessages", Messages(Claim(toasts), Message("Tutorial_Questions", ScriptedMessage.Continuation.DONE)));
			};
			LoadLevel(level);

			Fire(raiseFirst);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<MultiToast>());
			Assert.Equal("Tutorial_Questions DONE", Dismiss());

			LoadLevel(level);
			// After the reload a different question raises a toast, yet the tutorial must not show
			// again.
			Fire(raiseSecond);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<MultiToast>());
			Assert.Null(Dismiss());
			Assert.Empty(Errors);
		}
		/// <summary>
		/// A knife (or a hand) on a point under A, inspected as a model in front of its own camera, and the evidence inspector.
		/// </summary>
		private EvidenceInspectorStateListener AddInspector(GameObject item, bool isHand)
		{
			// The inspection point hangs under A at (4, 0, 10) and is linked to A both ways.
			var point = AddPoint<EvidenceInspectionPointBehaviour>("Item point", m_a.transform, new Vector3(4f, 0f, 10f), -3f);
			point.SetField("m_focusPoint", point.transform);
			point.AccessPoints.Add(m_a);
			m_a.AccessPoints.Add(point);
			m_evidenceInfo = Add<EvidenceInfoListener>("Evidence info").SetField("m_panelPrefab", UI<EvidencePanel>("Evidence panel", m_prefabs, 0f, 0f));
			var evidence = Add<ItemHoldingEvidence>("Evidence");
			// isHand selects the fingerprint tutorial instead of the inspector one.
			evidence.isHand = isHand;
			new GameObject("Prints").AddComponent<Evidence>().SetField("m_foundKey", "Found_Prints").transform.parent = evidence.transform;
			var objectCamera = Add<Camera>("Object camera");
			// The object camera looks at the model 5 units ahead at x 100, and its culling mask of
			// 0 renders nothing.
			objectCamera.transform.position = new Vector3(100f, 0f, -5f);
			objectCamera.depth = 2f;
			objectCamera.cullingMask = 0;
			objectCamera.gameObject.AddComponent<UICamera>();
			var model = new GameObject("Model");
			model.transform.position = new Vector3(100f, 0f, 0f);
			// The model stays inactive until the inspector shows it.
			model.SetActive(false);
			model.AddComponent<EvidenceInspectorObject>().SetField("m_itemWithEvidence", evidence).SetField("m_scannableAreasOnObject", new List<ScannableArea>());
			// Clicking the item triggers the inspection and the item is taken out of the scene.
			point.SetField("m_evidenceObject", Add<EvidenceInspectionObject>("Inspection").SetField("m_evidenceInspectorObject", model.GetComponent<EvidenceInspectorObject>())
				.SetField("m_panelPoint", item.transform).SetField("m_trigger", item.AddComponent<ClickInteraction>()).SetField("m_objectToDisableFromScene", item));

			var ui = UI<EvidenceInspectorUI>("Inspector UI", m_prefabs, 0f, 0f);
			// A 0.2-second opening clip on the inspector UI.
			var open = new AnimationClip { name = "Open", length = 0.2f };
			ui.gameObject.AddComponent<Animation>().AddClip(open, open.name);
			ui.SetField("m_examineEvidenceString", "Inspector_Examine").SetField("m_examineEvidenceFingerprintString", "Inspector_ExamineFingerprint")
				.SetField("m_open", open).SetField("m_uvOn", UI<UIButton>("UV on", ui.transform, 0f, 0f)).SetField("m_uvOff", UI<UIButton>("UV off", ui.transform, 0f, 0f))
				.SetField("m_evidenceDiscoveredText", UI<UILabel>("Discovered", ui.transform, 0f, 0f));
			var listener = Add<EvidenceInspectorStateListener>("Inspector state").SetField("m_inspectorUIRoot", m_uiRoot);
			listener.m_evidenceInspectorUIPrefab = ui;
			m_globals.m_evidenceInspector = Add<EvidenceInspector>("Evidence inspector").SetField("m_inspectorStateListener", listener)
				.SetField("m_inspectorControlArea", UI<UISprite>("Control area", m_uiRoot, 0f, 0f)).SetField("m_scanProgress", Add<ScalarProperty>("Scan progress"))
				.SetField("m_evidenceViewCamera", objectCamera.gameObject).SetField("m_objectInspectionCamera", objectCamera)
				.SetField("m_mainUICamera", m_uiCamera.GetComponent<UICamera>());
			m_globals.m_evidenceInspector.m_lights = new GameObject[0];
			return listener;
		}

		/// <summary>
		/// The first inspection shows the inspector message, the first hand shows the fingerprint
		/// message, and a third load shows neither.
		/// </summary>
		[Fact]
		public void TheInspectorTutorialShowsOnTheFirstInspectionHoldingThePinchHintAndTheFingerprintOneOnTheFirstHandEachOnlyOnce()
		{
			GameObject item = null;
			EvidenceInspectorStateListener inspector = null;
			Action<bool> level = isHand => LoadLevel(() =>
			{
				item = AddTarget("Item", 4f, 0.5f);
				item.transform.position = new Vector3(4f, 0.5f, 12f);
				inspector = AddInspector(item, isHand);
				var spot = Claim(item.transform);
				m_tutorials.gameObject.AddComponent<EvidenceInspectorTutorialListener>().SetField("m_evidenceInspectorFactor", Claim(inspector))
					.SetField("m_tutorialMessages", Messages(spot, Message("Tutorial_Inspector", ScriptedMessage.Continuation.DONE)));
				m_tutorials.gameObject.AddComponent<EvidenceInspectorFingerprintTutorialListener>().SetField("m_evidenceInspectorFactor", Claim(inspector))
					.SetField("m_tutorialMessages", Messages(spot, Message("Tutorial_Fingerprint", ScriptedMessage.Continuation.DONE)));
			});
			Action inspect = () =>
			{
				// Two taps on the item are needed before the inspector UI exists.
				Tap(item.transform);
				Tap(item.transform);
				Assert.NotNull(inspector.InspectorUI);
			};

			level(false);
			inspect();
			// The UI is overridden only while the message shows.
			Assert.True(inspector.InspectorUI.TutorialIsOverriding);
			Assert.Equal("Tutorial_Inspector DONE", Dismiss());
			Assert.False(inspector.InspectorUI.TutorialIsOverriding);
			Assert.Null(Dismiss());

			level(true);
			// The inspector message was already seen, so a hand shows only the fingerprint one.
			inspect();
			Assert.Equal("Tutorial_Fingerprint DONE", Dismiss());
			Assert.Null(Dismiss());

			level(true);
			inspect();
			Assert.Null(Dismiss());
			Assert.Empty(Errors);
		}

		/// <summary>
		/// The first panel opening shows the message; after SaveScene and a reload the same tap
		/// shows none.
		/// </summary>
		[Fact]
		public void TheEvidencePanelTutorialShowsWhenTheFirstPanelOpensAndNotOnceSavedAndReloaded()
		{
			GameObject item = null;
			Action level = () => LoadLevel(() =>
			{
				item = AddTarget("Item", 4f, 0.5f);
				item.transform.position = new Vector3(4f, 0.5f, 12f);
				AddInspector(item, false);
				m_tutorials.gameObject.AddComponent<EvidencePanelTutorialListener>().SetField("m_evidenceInspectorFactor", Claim(m_evidenceInfo))
					.SetField("m_tutorialMessages", Messages(Claim(item.transform), Message("Tutorial_Panel", ScriptedMessage.Continuation.DONE)));
			});

			level();
			Tap(item.transform);
			Assert.NotNull(item.GetComponentInChildren<EvidencePanel>());
			Assert.Equal("Tutorial_Panel DONE", Dismiss());
			// The scene is saved explicitly, so the reloaded level sees the tutorial as done.
			Belviro.SceneCapture.SceneCapture.SaveScene();

			level();
			Tap(item.transform);
			Assert.Null(Dismiss());
			Assert.Empty(Errors);
		}
	}
}
