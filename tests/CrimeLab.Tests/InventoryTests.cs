/*
 * Tests the inventory: picking items up from a clicked model, the slot UI and description boxes,
 * item-clicked and knowledge interactions, dropping items on sockets and drop targets, restoring
 * held items when the level loads again, and the 3D object manager's monologues. The constructor
 * boots save slots with telemetry and gestures; LoadLevel then builds a scene where
 * GameSpecificGlobals links the InventoryManager, camera manager and navigation, with the UI on
 * its own orthographic camera, plus a clickable model whose InventoryObject hands out the items
 * given. Items are InventoryItem instances held in fields, so the same objects reach the
 * persistent data and every reload, and tests compare them by reference. Input goes through Mouse,
 * Click and DragItem; results are read from the inventory, its view's itemSlots and Logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belviro.Core;
using Belviro.Network.Analytics;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class InventoryTests : GameTest
	{
		/// <summary>
		/// Layer of every object built by UI&lt;T&gt;; the UI camera renders only this layer, and
		/// the look-around test keeps camera control off it.
		/// </summary>
		private const int c_uiLayer = 5;

		/// <summary>
		/// Shared instances, so pickups, the persistent data and reloaded levels hold the same
		/// objects. The page's name ends in '*', which the wildcard test relies on.
		/// </summary>
		private readonly InventoryItem m_key = Item("Key", "A brass key", true);
		private readonly InventoryItem m_fuse = Item("Fuse", "A spare fuse", false);
		private readonly InventoryItem m_spareKey = Item("Spare Key", "Another key", true);
		private readonly InventoryItem m_page = Item("Torn Page*", "A page torn from the diary", false);
		private InventoryManager m_inventory;
		private Camera m_uiCamera;
		private GameObject m_peekButton;
		private Transform m_descriptionRoot;

		public InventoryTests()
		{
			// xUnit builds a new instance for each test, so save slots, telemetry and gestures are
			// booted afresh every time.
			BootSaveSlots(() =>
			{
				Add<TelemetryManager>("Telemetry");
				AddGestures();
			});
		}

		private static InventoryItem Item(string name, string description, bool isAKey)
		{
			// Each item gets its own texture so slot and description icons can be checked with
			// Assert.Same.
			var item = new InventoryItem { m_itemDescription = description, m_isAKey = isAKey, m_itemTexture = new Texture2D(64, 64) };
			item.name = name;
			return item;
		}

		private static PrintToConsoleReaction Print(PrintToConsoleReaction reaction, string text)
		{
			return reaction.SetField("m_text", text);
		}

		private static PrintToConsoleReaction Print(string text)
		{
			return Print(Add<PrintToConsoleReaction>(text), text);
		}

		/// <summary>
		/// Puts the component on the UI layer at a local offset with unit scale; under the root
		/// scaled by 0.01, an offset of 300 is 3 scene units.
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
		/// A level with the inventory and its UI (on its own camera), joined through GameSpecificGlobals, and a model in the
		/// scene that gives the items when clicked. Then the test's own objects.
		/// </summary>
		private GameObject LoadLevel(Action extras, params InventoryItem[] items)
		{
			GameObject model = null;
			Load("Level", () =>
			{
				var globals = Add<GameSpecificGlobals>("Globals");
				var camera = AddCamera();
				// Orthographic, drawn after the main camera (depth 1) and rendering only the UI
				// layer; it and the UI root sit at x = 1000, away from the scene objects near the
				// origin.
				m_uiCamera = Add<Camera>("UI Camera");
				m_uiCamera.orthographic = true;
				m_uiCamera.depth = 1f;
				m_uiCamera.cullingMask = 1 << c_uiLayer;
				m_uiCamera.transform.position = new Vector3(1000f, 0f, -10f);
				m_uiCamera.gameObject.AddComponent<UICamera>();
				var uiRoot = new GameObject("UI Root").transform;
				uiRoot.position = new Vector3(1000f, 0f, 0f);
				uiRoot.localScale = Vector3.one * 0.01f;

				// The slot prefab and the description box are handed to the view as prefabs and
				// parked at x = -1000, away from the UI root.
				var prefab = new GameObject("Inventory Item");
				prefab.AddComponent<Animation>();
				UI<UITexture>("Texture", prefab.transform, 0f, 0f).gameObject.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f);
				prefab.transform.position = new Vector3(-1000f, 0f, 0f);
				var box = Add<InventoryItemDescriptionBox>("Description Box");
				box.m_icon = UI<UITexture>("Icon", box.transform, 0f, 0f);
				box.m_description = UI<UILabel>("Description", box.transform, 0f, 0f);
				box.transform.position = new Vector3(-1000f, 0f, 0f);
				m_descriptionRoot = UI<UIWidget>("Descriptions", uiRoot, 0f, -300f).transform;

				var listener = UI<InventoryStateListener>("Inventory UI", uiRoot, 0f, 0f);
				var peek = UI<UIButton>("Peek Button", listener.transform, -300f, 0f);
				peek.gameObject.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f);
				peek.gameObject.AddComponent<Animation>();
				m_peekButton = peek.gameObject;
				m_peekButton.SetActive(false);
				// The peek button starts hidden, and the pickup test expects it shown once an item
				// is held; the created and destroyed reactions print the lines the tests count.
				listener.SetField("m_inventoryPeekButton", peek)
					.SetField("m_inventoryCreated", Print("inventory opened")).SetField("m_inventoryDestroyed", Print("inventory closed"));
				listener.SetField("m_inventorySlideAnimation", listener.gameObject.AddComponent<Animation>());

				// The persistent data is given the same four instances the pickups hand out.
				m_inventory = Add<InventoryManager>("Inventory")
					.SetField("m_persistentInvReference", new PersistentInventoryData().SetField("m_items", new List<InventoryItem> { m_key, m_fuse, m_spareKey, m_page }));
				var view = m_inventory.GetComponent<InventoryItemView>();
				view.m_inventoryItemPrefab = prefab;
				// Layer 0 is Unity's default layer, so drops land on ordinary scene targets; the
				// look-around test narrows this to layer 9.
				view.m_dropLayerMask = 1 << 0;
				view.SetField("m_inventoryItemSpawnPoint", UI<UIWidget>("Slots", uiRoot, 0f, 300f)).SetField("m_descBoxPrefab", box)
					.SetField("m_itemBoxDescRoot", m_descriptionRoot);
				foreach (string sound in new[] { "m_itemTouched", "m_itemOverSocket", "m_itemOverIncorrectSocket", "m_itemReturnedToUI" })
				{
					view.SetField(sound, m_inventory.gameObject.AddComponent<FabricEventsReaction>());
				}

				globals.m_inventoryManager = m_inventory;
				globals.m_cameraManager = Add<CameraManager>("Camera Manager");
				globals.m_cameraManager.m_mainCamera = camera;
				// The camera area's navigation, parked at a point: the inventory asks it to hold still while an item is held.
				var navigation = new GameObject("Navigation");
				navigation.SetActive(false);
				var point = new GameObject("Point").AddComponent<InterestingPointBehaviour>().SetField("m_cameraTransformPoint", camera.gameObject);
				point.transform.parent = navigation.transform;
				globals.m_navigationManager = navigation.AddComponent<NavigationManager>().SetField("m_activeCamera", camera)
					.SetField("m_currentCameraPoint", point);

				model = AddTarget("Model", -3f, -3f);
				var pickup = Add<InventoryObject>("Pickup");
				pickup.m_pickupInteraction = model.AddComponent<ClickInteraction>();
				pickup.SetField("m_items", new List<InventoryItem>(items)).SetField("m_objectToPickup", model).SetField("m_timeBeforePickup", 0.1f);
				// With a single item the pickup uses m_item and an empty list; with two or more it
				// keeps them in m_items, so the single-item levels take the m_item path.
				if (items.Length == 1)
				{
					pickup.m_item = items[0];
					pickup.SetField("m_items", new List<InventoryItem>());
				}

				// extras runs last, after the globals, inventory and model exist, so test objects
				// can find and change them, as the look-around test does with the globals.
				extras();
			});
			return model;
		}

		private Vector2 SlotPoint(int slot)
		{
			// Slots are on the UI layer, so their screen point comes from the UI camera, not the
			// main one.
			return m_uiCamera.WorldToScreenPoint(m_inventory.View.itemSlots[slot].transform.position);
		}

		/// <summary>
		/// Holds the item in the slot and drags it in ten frames onto the object in the scene, on to any further points, then lets go.
		/// </summary>
		private void DragItem(int slot, GameObject target, params Vector2[] then)
		{
			// Ten steps reach the target exactly; each further point is both moved to and kept in
			// to, so the release happens at the last one. The 0.2 s run lets the drop finish
			// before the next assertion.
			Vector2 from = SlotPoint(slot), to = ScreenPointOf(target);
			Mouse(from, true);
			for (int step = 1; step <= 10; step++)
			{
				Mouse(from + (to - from) * (step / 10f), true);
			}
			foreach (Vector2 point in then)
			{
				Mouse(to = point, true);
			}
			Mouse(to, false);
			PlayerLoop.Run(0.2f);
		}

		/// <summary>
		/// An object in the scene that takes the item: its drop interaction (switched on, as its camera point does on arrival),
		/// a reaction to the interaction firing, and the reaction driver, whose reactions print the names given.
		/// </summary>
		private static ItemDropReactionDriver AddDropTarget(string name, float x, InventoryItem correct, string fired)
		{
			var target = AddTarget(name, x, -2f);
			var drop = target.AddComponent<ItemDropInteraction>().SetField("m_correctItem", correct);
			drop.CanInteract = true;
			Print(target.AddComponent<PrintToConsoleReaction>(), fired).SetField("m_trigger", drop);
			return target.AddComponent<ItemDropReactionDriver>().SetField("m_itemDropInteraction", drop);
		}

		/// <summary>
		/// The lines logged that are among these, in order.
		/// </summary>
		private List<string> LoggedOf(params string[] lines)
		{
			// Keeps order and repeats: for Logged [a, x, b, a] and lines (a, b) it returns [a, b,
			// a].
			return Logged.FindAll(line => Array.IndexOf(lines, line) >= 0);
		}

		[Fact]
		public void KnowledgeInteractionsFireWhenTheirItemIsAddedOrAllTheirItemsAreAddedInOrder()
		{
			var model = LoadLevel(() =>
			{
				var both = Add<GainedKnowledgeInteraction>("Knows Both");
				both.m_itemsInOrder = new List<InventoryItem> { m_key, m_fuse };
				Print(both.gameObject.AddComponent<PrintToConsoleReaction>(), "knows both").SetField("m_trigger", both);
				var reversed = Add<GainedKnowledgeInteraction>("Knows Both Reversed");
				reversed.m_itemsInOrder = new List<InventoryItem> { m_fuse, m_key };
				Print(reversed.gameObject.AddComponent<PrintToConsoleReaction>(), "knows reversed").SetField("m_trigger", reversed);
				var fuse = Add<NoKnowledgeInteraction>("Knows Fuse");
				fuse.m_item = m_fuse;
				Print(fuse.gameObject.AddComponent<PrintToConsoleReaction>(), "knows fuse").SetField("m_trigger", fuse);
			}, m_key, m_fuse);

			// Picking up key then fuse should match the in-order list and the fuse-only
			// interaction but not the reversed list; sorting compares the two firings without
			// fixing their order.
			Click(model);
			PlayerLoop.Run(0.5f);

			Assert.Equal(new[] { "knows both", "knows fuse" }, LoggedOf("knows both", "knows fuse", "knows reversed").OrderBy(line => line));
		}

		[Fact]
		public void AnItemNamedWithTheWildcardMatchesEveryOtherWhicheverIsPickedUpFirst()
		{
			// The page is listed first and its wildcard name matches the key, so the test expects
			// only the page to be held.
			Click(LoadLevel(() => { }, m_page, m_key));
			PlayerLoop.Run(0.5f);

			Assert.Same(m_page, m_inventory[0]);
			Assert.Equal(1, m_inventory.InventoryCount);
		}

		[Fact]
		public void APickedUpItemGoesInItsSlotWithItsDescriptionFiresItsClickInteractionAndIsRestoredWithTheLevel()
		{
			InventoryItemClickedInteraction clicked = null;
			GameObject shelf = null;
			Action extras = () =>
			{
				clicked = Add<InventoryItemClickedInteraction>("Key Clicked").SetField("m_item", m_key);
				Print(clicked.gameObject.AddComponent<PrintToConsoleReaction>(), "key clicked").SetField("m_trigger", clicked);
				shelf = AddTarget("Shelf", 3f, -3f);
				var shelfPickup = Add<InventoryObject>("Shelf Pickup").SetField("m_items", new List<InventoryItem>()).SetField("m_objectsToPickup", new[] { shelf });
				shelfPickup.m_pickupInteraction = shelf.AddComponent<ClickInteraction>();
				shelfPickup.m_item = m_fuse;
			};
			var model = LoadLevel(extras, m_key);

			// The pickup should hide the model, show the peek button, put the key's texture in
			// slot 0, add a description box under the descriptions root and log a telemetry line.
			Click(model);
			PlayerLoop.Run(0.5f);
			Assert.Equal(1, m_inventory.InventoryCount);
			Assert.Same(m_key, m_inventory[0]);
			Assert.False(model.activeSelf);
			Assert.True(m_peekButton.activeSelf);
			Assert.Same(m_key.m_itemTexture, m_inventory.View.itemSlots[0].mainTexture);
			var description = m_descriptionRoot.GetComponentInChildren<InventoryItemDescriptionBox>();
			Assert.Equal("A brass key", description.m_description.text);
			Assert.Same(m_key.m_itemTexture, description.m_icon.mainTexture);
			Assert.Contains("Telemetry: InventoryItemPickedUp (Item=Key, Level=Level)", Logged);

			// A press and release on the slot counts as a click; one frame lets the click
			// interaction fire.
			Mouse(SlotPoint(0), true);
			Mouse(SlotPoint(0), false);
			PlayerLoop.Step();
			Assert.Contains("key clicked", Logged);
			// Disables and re-enables the interaction; the test expects it still to fire on the
			// next click.
			clicked.enabled = false;
			clicked.enabled = true;
			Mouse(SlotPoint(0), true);
			Mouse(SlotPoint(0), false);
			PlayerLoop.Step();
			Assert.Equal(2, Logged.FindAll(line => line == "key clicked").Count);

			// Loading again rebuilds the scene; the key should come back as the only slot with the
			// model still hidden, while the shelf, never clicked, stays visible.
			model = LoadLevel(extras, m_key);
			PlayerLoop.Step();
			Assert.Same(m_key, m_inventory[0]);
			Assert.Single(m_inventory.View.itemSlots);
			Assert.False(model.activeSelf);
			Assert.True(shelf.activeSelf);
			Assert.True(m_peekButton.activeSelf);
			bool opened = false;
			m_peekButton.transform.parent.GetComponent<InventoryStateListener>().Opened += manager => opened = true;
			// Clicking the peek button raises Opened; the slot is then clicked a third time, and
			// 'inventory opened' should have been logged just once.
			Click(m_peekButton);
			Assert.True(opened);
			Mouse(SlotPoint(0), true);
			Mouse(SlotPoint(0), false);
			PlayerLoop.Step();
			Assert.Equal(3, Logged.FindAll(line => line == "key clicked").Count);
			Assert.Single(Logged.FindAll(line => line == "inventory opened"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void AnItemDroppedOnItsSocketOrDropInteractionIsUsedUpAndAWrongOneIsRefusedAndReturned()
		{
			GameObject door = null, openDoor = null, fuseBox = null, fuseInBox = null;
			Action extras = () =>
			{
				var driver = AddDropTarget("Door", 2f, m_key, "door opened");
				door = driver.gameObject;
				driver.SetField("m_reactionsWhenCorrectItem", Print("right item")).SetField("m_reactionsWhenIncorrectItem", Print("wrong item"));
				openDoor = new GameObject("Open Door");
				door.GetComponent<ItemDropInteraction>().SetField("m_setActiveOnCorrect", openDoor);

				fuseBox = AddTarget("Fuse Box", -1f, -2f);
				fuseInBox = new GameObject("Fuse In Box");
				var fitted = fuseBox.AddComponent<DropInteraction>();
				Print(fuseBox.AddComponent<PrintToConsoleReaction>(), "fuse fitted").SetField("m_trigger", fitted);
				var refused = Add<DropInteraction>("Refused");
				Print(refused.gameObject.AddComponent<PrintToConsoleReaction>(), "not a fuse").SetField("m_trigger", refused);
				fuseBox.AddComponent<ObjectSocket>().SetField("m_key", m_fuse).SetField("m_objectInLock", fuseInBox)
					.SetField("m_dropInteraction", fitted).SetField("m_incorrectDropInteraction", refused);
			};
			var model = LoadLevel(extras, m_key, m_fuse);
			var printed = new[] { "not a fuse", "wrong item", "fuse fitted", "right item", "door opened" };
			// Toggles the view off and on before the pickup; both slots must still appear.
			m_inventory.View.enabled = false;
			m_inventory.View.enabled = true;
			Click(model);
			PlayerLoop.Run(0.5f);
			Assert.Equal(2, m_inventory.InventoryCount);
			Assert.Equal(2, m_inventory.View.itemSlots.Count);
			Assert.False(openDoor.activeSelf);
			Assert.False(fuseInBox.activeSelf);

			// The key (slot 0) on the fuse box runs its refused interaction, and the fuse (slot 1)
			// on the door the wrong-item reactions; both stay held, and the fuse returns to its
			// slot's local origin.
			DragItem(0, fuseBox);
			DragItem(1, door);
			Assert.Equal(2, m_inventory.InventoryCount);
			Assert.Equal(Vector3.zero, m_inventory.View.itemSlots[1].transform.localPosition);
			Assert.Equal(new List<string> { "not a fuse", "wrong item" }, LoggedOf(printed));

			// The fuse fits: the box's object appears and the key moves up to slot 0 as the only
			// slot.
			DragItem(1, fuseBox);
			Assert.True(fuseInBox.activeSelf);
			Assert.Same(m_key, m_inventory[0]);
			Assert.Single(m_inventory.View.itemSlots);
			// After reloading, the door ignores the key while CanInteract is false, then takes it,
			// showing the open door and emptying the inventory.
			LoadLevel(extras, m_key, m_fuse);
			PlayerLoop.Step();
			door.GetComponent<ItemDropInteraction>().CanInteract = false;
			DragItem(0, door);
			Assert.False(openDoor.activeSelf);
			door.GetComponent<ItemDropInteraction>().CanInteract = true;
			DragItem(0, door);
			Assert.True(openDoor.activeSelf);
			Assert.Equal(0, m_inventory.InventoryCount);
			Assert.Empty(m_inventory.View.itemSlots);
			// A further reload should restore the fitted fuse and the open door, and the five
			// lines must have appeared in the listed order.
			LoadLevel(extras, m_key, m_fuse);
			PlayerLoop.Step();
			Assert.True(fuseInBox.activeSelf);
			Assert.True(openDoor.activeSelf);
			Assert.Equal(printed, LoggedOf(printed));
			Assert.Contains("Telemetry: InventoryItemUsed (Item=Key, CorrectItem=Key, IsCorrect=True, CanInteract=True, ConditionState=NoCondition, Level=Level)", Logged);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AnItemDraggedAtALookAroundPointReachesItsTargetWithoutTurningTheCameraAndIsTakenOnlyWhereLetGoOnADropLayer()
		{
			GameObject door = null, painting = null;
			Transform camera = null;
			var model = LoadLevel(() =>
			{
				door = AddDropTarget("Door", 2f, m_key, "door opened").gameObject;
				painting = AddDropTarget("Painting", -1f, m_key, "painting opened").gameObject;
				// Only the door's layer is in the drop mask, and camera control ignores the UI
				// layer.
				door.layer = 9;
				m_inventory.GetComponent<InventoryItemView>().m_dropLayerMask = 1 << 9;
				var globals = UnityEngine.Object.FindObjectOfType<GameSpecificGlobals>();
				globals.m_cameraManager.CameraControlScreenMask = ~(1 << c_uiLayer);
				camera = globals.m_cameraManager.m_mainCamera.transform;
				globals.m_navigationManager = Add<NavigationManager>("Look-around Navigation");
				// Replaces the parked navigation with a look-around point, at which the camera's
				// rotation is checked after the drags.
				globals.m_navigationManager.m_startNavigationPoint =
					AddPoint<NavigationPointBehaviour>("Here", globals.m_navigationManager.transform, new Vector3(0f, 0f, -11f), 1f);
			}, m_key);
			Click(model);
			PlayerLoop.Run(0.5f);
			var facing = camera.rotation;

			// Not taken: a drop on the painting, which is off the mask; a drag over the door
			// released on the painting; one released above the door at (2, 2). Only the final
			// plain drag onto the door uses the key.
			DragItem(0, painting);
			DragItem(0, door, ScreenPointOf(painting));
			DragItem(0, door, Camera.main.WorldToScreenPoint(new Vector3(2f, 2f, 0f)));
			Assert.Equal(1, m_inventory.InventoryCount);
			DragItem(0, door);

			Assert.Equal(new List<string> { "door opened" }, LoggedOf("door opened", "painting opened"));
			Assert.Equal(0, m_inventory.InventoryCount);
			// The camera's rotation after all four drags must equal its rotation before them.
			Assert.Equal(facing, camera.rotation);
		}

		[Fact]
		public void TheInventoryOpeningAndClosingAndDropsOnAConditionOrWithTheWrongKeyRaiseTheirReactions()
		{
			BooleanProperty power = null;
			GameObject safe = null;
			var model = LoadLevel(() =>
			{
				var driver = AddDropTarget("Safe", 2f, m_key, "safe tried");
				safe = driver.gameObject;
				power = Add<BooleanProperty>("Power");
				safe.GetComponent<ItemDropInteraction>().SetField("m_isConditionMet", power);
				driver.SetField("m_DropConditionFalseAndCorrectItem", Print("no power")).SetField("m_DropConditionTrueAndCorrectItem", Print("powered"))
					.SetField("m_isKeyAndDroppedWrongKey", Print("wrong key"));
			}, m_spareKey, m_key);
			var printed = new[] { "inventory opened", "inventory closed", "wrong key", "no power", "powered", "safe tried" };
			Click(model);
			PlayerLoop.Run(0.5f);

			// Slot 0 is the spare key: a key, but not the safe's, so only the wrong-key reaction
			// is expected. The real key without power logs 'no power' and fires the interaction
			// yet stays held; with power it is used up.
			DragItem(0, safe);
			DragItem(1, safe);
			Assert.Equal(2, m_inventory.InventoryCount);
			power.Value = true;
			DragItem(1, safe);
			Assert.Equal(1, m_inventory.InventoryCount);
			Assert.Equal(new List<string> { "inventory opened", "inventory closed", "inventory opened", "inventory closed", "wrong key",
				"no power", "safe tried", "powered", "safe tried", "inventory closed" }, LoggedOf(printed));
			Assert.Empty(Errors);
		}

		[Fact]
		public void AMonologueObjectShowsUntilATapDismissesItUnlessItsRequestIsTurnedDown()
		{
			ManualInteraction trigger = null;
			GameObject monologue = null;
			_3DObjectManager manager = null;
			Load("Monologue", () =>
			{
				AddCamera();
				Add<GenericEventHandler>("Events");
				manager = Add<_3DObjectManager>("3D GUI");
				Add<GameSpecificGlobals>("Globals").m_3dguiManager = manager;
				monologue = AddTarget("Monologue", 0f, 0f);
				monologue.SetActive(false);
				trigger = Add<ManualInteraction>("Trigger");
				var show = trigger.gameObject.AddComponent<Show3DObjectReaction>().SetField("m_trigger", trigger).SetField("m_object", monologue);
				Print(Add<PrintToConsoleReaction>("Done"), "monologue over").SetField("m_triggerReaction", show);
			});
			Show3DObjectReaction shown = null;
			manager.ObjectShown += reaction => shown = reaction;

			// After the trigger the monologue shows and nothing is logged until a click on it
			// hides it and runs the reaction chained to the show.
			trigger.Fire();
			PlayerLoop.Run(1f);
			Assert.True(monologue.activeSelf);
			Assert.Same(trigger.GetComponent<Show3DObjectReaction>(), shown);
			Assert.Empty(Logged);
			Click(monologue);
			PlayerLoop.Step();
			Assert.False(monologue.activeSelf);
			Assert.Single(Logged, "monologue over");

			// A request handler whose enumerator is empty turns the showing down: the monologue
			// stays hidden, yet the chained reaction still logs.
			Func<Show3DObjectReaction, Func<IEnumerator>, IEnumerator> turnDown = (reaction, show) => Enumerable.Empty<object>().GetEnumerator();
			_3DObjectManager._3DObjectRequested += turnDown;
			// The handler is on a static event that outlives this test, so it is removed in
			// finally even if the run throws.
			try
			{
				trigger.Fire();
				PlayerLoop.Run(0.5f);
			}
			finally
			{
				_3DObjectManager._3DObjectRequested -= turnDown;
			}
			Assert.False(monologue.activeSelf);
			Assert.Equal(2, LoggedOf("monologue over").Count);
		}
	}
}
