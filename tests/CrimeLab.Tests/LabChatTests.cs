/*
 * Exercises the lab chat call flow, hint dialogs, backstory playback and queued on-screen
 * messages. Each test builds a small scene through Load with a setup lambda, then drives frames
 * with PlayerLoop and checks texts, active flags and logged lines. The helpers fit together:
 * Prefab keeps templates dormant, Button and Wait give views clickable, quickly finishing parts,
 * and MessageView and ExchangeView compose them. Press and Said then drive and read the views
 * those prefabs produce. The expected texts such as "The Lab" differ from the localisation names
 * set on the participants, so they depend on the localisation loaded in the constructor.
 */
using System.Linq;
using Belviro.Core;
using Belviro.Localisation;
using CrimeLab.Dialog;
using CrimeLab.Investigation;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class LabChatTests : GameTest
	{
		/// <summary>
		/// Participants carry a localisation name rather than display text; the lab chat and hint
		/// dialog tests both expect it to come out as "The Lab" or "Detective".
		/// </summary>
		private readonly Participant m_lab = new Participant { m_name = "Dialog_Participant_Lab" };
		private readonly Participant m_detective = new Participant { m_name = "Dialog_Participant_Detective" };

		/// <summary>
		/// xUnit builds a new instance for every test, so the Boot scene with localisation is
		/// loaded again before each one.
		/// </summary>
		public LabChatTests()
		{
			Load("Boot", () => Add<LocalisationBehaviour>("Localisation"));
		}

		/// <summary>
		/// A prefab: kept under an inactive holder, so only its instances run.
		/// </summary>
		private static GameObject Prefab(string name)
		{
			var holder = new GameObject("Prefabs");
			// The prefab itself keeps activeSelf true, so copies instantiated under an active
			// parent run even though this template never does.
			holder.SetActive(false);
			var prefab = new GameObject(name);
			prefab.transform.parent = holder.transform;
			return prefab;
		}

		private static T Child<T>(GameObject parent, string name) where T : Component
		{
			var child = Add<T>(name);
			child.transform.parent = parent.transform;
			return child;
		}

		private static PrintToConsoleReaction Print(string text)
		{
			// Returns the reaction so callers can chain further SetField calls or attach
			// components to its game object.
			return Add<PrintToConsoleReaction>(text).SetField("m_text", text);
		}

		private static TimeoutReaction Wait(GameObject parent, string name)
		{
			var wait = Child<TimeoutReaction>(parent, name);
			// 0.2 s is shorter than the 0.3 to 0.5 s runs the tests use between steps, so appear,
			// open and close reactions finish inside one of those runs.
			wait.m_time = 0.2f;
			return wait;
		}

		private static LabChatButton Button(GameObject parent, string name, float x)
		{
			var button = Child<LabChatButton>(parent, name);
			// The collider gives Click something to hit, and the distinct x offsets of -3, -1, 1
			// and 3 keep the four buttons' colliders from overlapping.
			button.gameObject.AddComponent<BoxCollider>();
			button.transform.localPosition = new Vector3(x, 0f, 0f);
			// Buttons start hidden, and the tests expect the exchange view to switch them on when
			// they apply; Press waits for exactly that.
			button.gameObject.SetActive(false);
			return button;
		}

		private static LabChatMessageView MessageView(Participant participant)
		{
			var view = Prefab("Message").AddComponent<LabChatMessageView>();
			view.Container = view.gameObject.AddComponent<UIWidget>();
			// One message prefab is made per participant, and ExchangeView receives one for the
			// lab and one for the detective.
			view.Partipant = participant;
			view.Title = Child<UILabel>(view.gameObject, "Title");
			view.Body = Child<UILabel>(view.gameObject, "Body");
			view.AppearReaction = Wait(view.gameObject, "Appear");
			return view;
		}

		private static LabChatExchangeView ExchangeView(params LabChatMessageView[] messages)
		{
			var view = Prefab("LabChat").AddComponent<LabChatExchangeView>();
			var go = view.gameObject;
			// These two fields are private and set by reflection; the rest are assigned directly.
			view.SetField("m_MessageViewPrefabs", messages).SetField("m_clipPanel", Child<UIPanel>(go, "Clip"));
			view.m_ScrollGrid = Child<UIGrid>(go, "Grid");
			// The scroll scale rises linearly from 0 to 1 over 0.2 s, so scrolling has settled
			// within the half-second waits.
			view.m_ScrollScale = AnimationCurve.Linear(0f, 0f, 0.2f, 1f);
			view.m_AnsweringNamedText = "LabChat_Incoming";
			view.m_DialingNamedText = "LabChat_Dialing";
			view.m_DialingDelay = 0.5f;
			view.m_PickupButton = Button(go, "Pickup", -3f);
			view.m_DialingSpinner = Button(go, "Spinner", -1f);
			view.m_AdvanceButton = Button(go, "Advance", 1f);
			view.m_HangupButton = Button(go, "Hangup", 3f);
			view.m_openReaction = Wait(go, "Open");
			view.m_closeReaction = Wait(go, "Close");
			return view;
		}

		/// <summary>
		/// Waits for the button to show and its message to settle, then clicks it.
		/// </summary>
		private static void Press(Component button)
		{
			// Gives up after 5 s of simulated time, and the failure message names the button that
			// never appeared.
			Assert.True(PlayerLoop.RunUntil(() => button && button.gameObject.activeInHierarchy, 5f), button.name + " never showed");
			// Lets the 0.2 s appear reaction and the scroll finish before clicking, so the click
			// does not land mid-animation.
			PlayerLoop.Run(0.5f);
			Click(button.gameObject);
		}

		/// <summary>
		/// The latest message of the chat: "title: body".
		/// </summary>
		private static string Said(LabChatExchangeView view)
		{
			// GetComponentsInChildren returns components in hierarchy order, so the last one is
			// the message added to the grid most recently.
			var message = view.m_ScrollGrid.GetComponentsInChildren<LabChatMessageView>().Last();
			return message.Title.text + ": " + message.Body.text;
		}

		private static void PressBack()
		{
			// The key is held for one frame and released on the next, so both the press and the
			// release are seen by whatever reads Escape.
			Input.SetKey(KeyCode.Escape, true);
			PlayerLoop.Step();
			Input.SetKey(KeyCode.Escape, false);
			PlayerLoop.Step();
		}

		[Fact]
		public void ALabChatCallPlaysItsMessagesOnThePlayersButtonsAndCompletesAndASecondCallDoesTooEvenDuringAnother()
		{
			// The same identity is put on the first message's EventRID and claimed by the "results
			// event" print, so showing that message is expected to log it.
			var results = new RuntimeIdentity();
			var exchange = new LabChatExchange().SetField("m_direction", LabChatCallDirection.Incoming).SetField("m_callerID", m_lab)
				.SetField("m_messages", new[]
				{
					new LabChatMessage { Participant = m_lab, LocalisationName = "Results are in", EventRID = results },
					new LabChatMessage { Participant = m_detective, LocalisationName = "On my way" },
				});
			ManualInteraction call = null;
			LabChatReaction chat = null;
			GameObject anchor = null;
			BackButton menu = null;
			Load("Lab", () =>
			{
				AddCamera();
				// Navigation starts inactive; the last part of the test checks that the navigation
				// manager ends up enabled once every call has hung up.
				var navigation = new GameObject("Navigation");
				navigation.SetActive(false);
				Add<GameSpecificGlobals>("Globals").m_navigationManager = navigation.AddComponent<NavigationManager>();
				anchor = Add<LabChatEventNotifier>("Anchor").SetField("m_openReactions", new Reaction[] { Print("open") })
					.SetField("m_closeReactions", new Reaction[] { Print("close") }).gameObject;
				Print("results event").gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", results);
				call = Add<ManualInteraction>("Call");
				chat = Add<LabChatReaction>("Chat").SetField("m_trigger", call).SetField("m_InstantiateLocation", anchor)
					.SetField("m_MessageExchangeView", ExchangeView(MessageView(m_lab), MessageView(m_detective)))
					.SetField("m_MessageExchange", exchange).SetField("m_BlurScene", false);
				menu = Add<BackButton>("Menu");
			});
			int backs = 0;
			// Counts back-button clicks, showing whether Escape reached the menu or was taken by
			// the open chat.
			menu.Clicked += () => backs++;
			bool done = false;
			chat.Completed += () => done = true;

			call.Fire();
			PlayerLoop.Run(0.5f);
			var view = anchor.GetComponentInChildren<LabChatExchangeView>();
			// An incoming call first shows the caller's incoming text before any message, and the
			// anchor's open reactions have run.
			Assert.Equal("The Lab: Incoming call", Said(view));
			Assert.Contains("open", Logged);
			// While the chat is open, Escape is expected not to reach the menu, so the count stays
			// at 0.
			PressBack();
			Assert.Equal(0, backs);
			Press(view.m_PickupButton);
			PlayerLoop.Run(0.5f);
			Assert.Equal("The Lab: Results are in", Said(view));
			Assert.Contains("results event", Logged);
			Press(view.m_AdvanceButton);
			PlayerLoop.Run(0.5f);
			Assert.Equal("Detective: On my way", Said(view));
			// After the last message the advance button is expected to hide, leaving only hang up.
			Assert.False(view.m_AdvanceButton.gameObject.activeSelf);
			Press(view.m_HangupButton);
			Assert.True(PlayerLoop.RunUntil(() => done, 5f));
			// Hanging up removes the view from under the anchor and runs the anchor's close
			// reactions; Escape then reaches the menu again.
			Assert.Null(anchor.GetComponentInChildren<LabChatExchangeView>());
			Assert.Contains("close", Logged);
			PressBack();
			Assert.Equal(1, backs);

			// Dialled out this time, and a device-info panel to dismiss after it.
			exchange.SetField("m_direction", LabChatCallDirection.Dialing);
			// The device-info panel is a prefab with its own collider, so its instance can be
			// clicked like any other button.
			var panel = Prefab("DeviceInfo").AddComponent<LabChatButton>();
			panel.gameObject.AddComponent<BoxCollider>();
			chat.SetField("m_deviceInfoPanelData", new DeviceInfoPanelData().SetField("m_panel", panel));
			done = false;
			call.Fire();
			PlayerLoop.Run(0.3f);
			view = anchor.GetComponentInChildren<LabChatExchangeView>();
			// A dialled call shows the dialling text and the spinner instead of the pickup button.
			Assert.Equal("The Lab: Calling...", Said(view));
			Assert.True(view.m_DialingSpinner.gameObject.activeSelf);
			Press(view.m_AdvanceButton);
			Press(view.m_HangupButton);
			// FindObjectOfType returns only active objects, so the template under its inactive
			// holder is skipped and only the shown panel instance is found.
			Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<LabChatButton>() != null, 5f));
			// The reaction is not complete while the device-info panel is still open; it completes
			// only after the panel is dismissed.
			Assert.False(done);
			Press(Object.FindObjectOfType<LabChatButton>());
			Assert.True(PlayerLoop.RunUntil(() => done, 5f));

			// The phone tapped twice during one call: each call hangs up its own view, and the navigation is given back.
			chat.SetField("m_deviceInfoPanelData", null);
			call.Fire();
			PlayerLoop.Run(0.3f);
			call.Fire();
			PlayerLoop.Run(0.3f);
			foreach (var each in anchor.GetComponentsInChildren<LabChatExchangeView>())
			{
				Press(each.m_AdvanceButton);
				Press(each.m_HangupButton);
			}
			var navigation = GameSpecificGlobals.GameGlobals.m_navigationManager;
			// Both views must be gone and navigation enabled again, so the second call must not
			// leave navigation disabled.
			Assert.True(PlayerLoop.RunUntil(() => anchor.GetComponentInChildren<LabChatExchangeView>() == null && navigation.enabled, 5f));
			Assert.Empty(Errors);
		}

		[Fact]
		public void AHintDialogShowsItsLinesByParticipantAndItsViewingFiresDialogInteraction()
		{
			// The first line's text is a localisation name, shown localised; "Right." has no entry
			// and is expected to appear unchanged.
			var dialog = new Dialog.Dialog().SetField("m_lines", new[]
			{
				new Dialog.Dialog.Line { m_participant = m_lab, m_text = "Dialog_Hint_CantReach" },
				new Dialog.Dialog.Line { m_participant = m_detective, m_text = "Right." },
			});
			CameraPoint unreachable = null;
			GameObject panel = null;
			UILabel name = null, line = null;
			Load("Level", () =>
			{
				AddCamera();
				panel = AddTarget("Panel", 0f, 0f);
				panel.SetActive(false);
				name = Child<UILabel>(panel, "Name");
				line = Child<UILabel>(panel, "Line");
				Add<DialogView>("Dialog").SetField("m_panel", panel).SetField("m_name", name).SetField("m_line", line);
				var viewed = Add<DialogInteraction>("Viewed").SetField("m_dialog", dialog);
				Print("viewed").SetField("m_trigger", viewed);
				unreachable = Add<CameraPoint>("Unreachable");
				Add<HintTree>("Hints").m_hintsTree = new System.Collections.Generic.List<Hint>
				{
					new Hint { m_cameraPointForTrigger = unreachable, m_message = dialog },
				};
			});

			// Being unable to reach the hint's camera point fires that hint, which opens the panel
			// on the dialog's first line and logs "viewed" once.
			unreachable.CantAccess();
			PlayerLoop.Step();
			Assert.True(panel.activeSelf);
			Assert.Equal("The Lab", name.text);
			Assert.Equal("You can't get there from here yet.", line.text);
			Assert.Single(Logged, "viewed");
			// Each click on the panel advances one line, and a click past the last line hides the
			// panel.
			Click(panel);
			Assert.Equal("Detective", name.text);
			Assert.Equal("Right.", line.text);
			Click(panel);
			Assert.False(panel.activeSelf);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ABackstoryPlaysUnderItsParentAndCompletesItsReaction()
		{
			var stage = new RuntimeIdentity();
			ManualInteraction trigger = null;
			GameObject parent = null;
			Load("Level", () =>
			{
				parent = Add<ClaimRuntimeIdentity>("Stage").SetField("m_runtimeResolved", stage).gameObject;
				var sequence = Prefab("Backstory").AddComponent<Animation>();
				// The clip is 1 s long: after 0.5 s the sequence is still playing under the stage,
				// and by 1.5 s it has finished, completed the reaction and been removed.
				sequence.clip = new AnimationClip { length = 1f };
				sequence.AddClip(sequence.clip, "Backstory");
				trigger = Add<ManualInteraction>("Trigger");
				var play = Add<PlayBackstoryReaction>("Play").SetField("m_trigger", trigger)
					.SetField("m_sequence", sequence.gameObject.AddComponent<BackstorySequence>()).SetField("m_sequenceParent", stage);
				// The print is triggered by the play reaction rather than by an interaction, so
				// "told" only appears once the backstory finishes.
				Print("told").SetField("m_triggerReaction", play);
			});

			trigger.Fire();
			PlayerLoop.Run(0.5f);
			Assert.NotNull(parent.GetComponentInChildren<BackstorySequence>());
			Assert.DoesNotContain("told", Logged);
			PlayerLoop.Run(1f);
			Assert.Contains("told", Logged);
			Assert.Null(parent.GetComponentInChildren<BackstorySequence>());
		}

		[Fact]
		public void QueuedMessagesShowOneAfterAnotherEachForItsTime()
		{
			QueuedMessageSystem messages = null;
			GameObject board = null;
			Load("Level", () =>
			{
				var text = Prefab("Message").AddComponent<EffectManager>();
				// Each message instance destroys itself when its effect finishes, which is why the
				// board ends up empty.
				text.m_on_finish_action = ON_FINISH_ACTION.DESTROY_OBJECT;
				messages = Add<QueuedMessageSystem>("Messages").SetField("m_messagePrefab", text.gameObject);
				board = new GameObject("Board");
			});
			// Lists the texts currently under the board in hierarchy order, joined by commas, or
			// an empty string when none are left.
			System.Func<string> shown = () => string.Join(",", board.GetComponentsInChildren<EffectManager>().Select(m => m.Text));

			messages.QueueMessage("Well done", Vector3.zero, board.transform);
			messages.QueueMessage("Case closed", Vector3.zero, board.transform);
			// Only the first message shows straight away; the second is expected to join it within
			// 0.2 s, both stay for another 0.8 s, and both are gone 0.3 s later.
			Assert.Equal("Well done", shown());
			Assert.True(PlayerLoop.RunUntil(() => shown() == "Well done,Case closed", 0.2f));
			PlayerLoop.Run(0.8f);
			Assert.Equal("Well done,Case closed", shown());
			PlayerLoop.Run(0.3f);
			Assert.Equal("", shown());
		}
	}
}
