/*
 * Builds a small investigation level in code and drives it through simulated frames and mouse
 * input. It checks how evidence, clues, questions and deductions advance, and how the toast,
 * question markers, clue matcher button and clue matcher respond. The constructor boots the save
 * slots and then loads "Level" through BuildLevel, which wires every component by setting its
 * private fields. The class fields keep the objects that each test drives. The helpers under
 * "Playing it" step the player loop, open the clue matcher and drag clues from its menu into
 * slots. Every test ends by asserting that nothing was logged to Errors.
 */
using System.Collections.Generic;
using System.Linq;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.SceneCapture;
using CrimeLab.Investigation;
using CrimeLab.Investigation.ClueMatcher;
using CrimeLab.Investigation.Events;
using UnityEngine;
using Xunit;
using CaseFile = CrimeLab.Investigation.Investigation;

namespace CrimeLab.Tests
{
	/// <summary>
	/// A small level with a case: a knife (prints, blood) and a glass (lipstick, saliva) holding evidence, three clues made
	/// from them, two questions that share the blood clue, a deduction for each, and the investigation's UI (toasts,
	/// question markers, the clue matcher button and the clue matcher with its deduction map, clue menu and clue slots).
	/// </summary>
	public class InvestigationTests : GameTest
	{
		private CaseFile m_case;
		private ItemHoldingEvidence m_knife, m_glass;
		private Evidence m_prints, m_blood, m_lipstick, m_saliva;
		private Clue m_printClue, m_bloodClue, m_lipstickClue;
		private Question m_whoHeld, m_whoDrank;
		private Deduction m_weapon, m_motive;
		private ClueMatcherFactory m_factory;
		private ClueMatcherButton m_button;
		private GameObject m_hotspot, m_markers, m_continue, m_toastSpawn;
		private ManualInteraction m_examine, m_swab, m_labResult;
		private Transform m_prefabs;
		/// <summary>
		/// These identities link objects by identity rather than by direct reference: a component
		/// that claims one through ClaimRuntimeIdentity is reached by whatever holds the same
		/// identity. They are readonly and made once per test instance, so when the save test
		/// reloads and rebuilds the level, the new claims resolve to the same four identities.
		/// </summary>
		private readonly RuntimeIdentity m_factoryIdentity = new RuntimeIdentity();
		private readonly RuntimeIdentity m_labIdentity = new RuntimeIdentity();
		private readonly RuntimeIdentity m_weaponCutscene = new RuntimeIdentity();
		private readonly RuntimeIdentity m_epilogue = new RuntimeIdentity();

		/// <summary>
		/// xUnit constructs a new instance for each Fact, so every test starts from a freshly
		/// loaded level. Localisation is added during boot, before the level exists, so the
		/// NGUILocaliser labels built later have something to look up.
		/// </summary>
		public InvestigationTests()
		{
			BootSaveSlots(() =>
			{
				Add<LocalisationBehaviour>("Localisation");
			});
			Load("Level", BuildLevel);
		}

		#region The level

		/// <summary>
		/// A null parent leaves the object at the scene root, where its local position is also its
		/// world position. AddQuestion relies on this for its marker points.
		/// </summary>
		private static GameObject Node(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		private static T Child<T>(Component parent, string name, float x = 0f, float y = 0f) where T : Component
		{
			return Node(name, parent.transform, x, y).AddComponent<T>();
		}

		/// <summary>
		/// The depth is zero, so the box lies flat in the UI plane. These colliders give the mouse
		/// and click helpers something to hit.
		/// </summary>
		private static BoxCollider Box(GameObject go, float width, float height)
		{
			var box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(width, height, 0f);
			return box;
		}

		private static UILabel Localised(Component parent, string name, float x, float y)
		{
			var label = Child<UILabel>(parent, name, x, y);
			label.gameObject.AddComponent<NGUILocaliser>();
			return label;
		}

		/// <summary>
		/// The Prefabs root is deactivated in BuildLevel. Templates under it stay inactive in the
		/// hierarchy, so Unity runs none of their scripts; only the copies the game instantiates
		/// elsewhere act.
		/// </summary>
		private T Prefab<T>(string name) where T : Component
		{
			return Node(name, m_prefabs).AddComponent<T>();
		}

		/// <summary>
		/// The sprite name is the clue's own name, which matches an entry in the ClueIcons atlas,
		/// and the summary key is "Clue_" plus that name. The auto-achieving EvidenceSet asks for
		/// the clue only once every listed evidence is found. For example, Lipstick waits on both
		/// the lipstick and the saliva: the swab alone leaves the set incomplete, and the lab
		/// result completes it.
		/// </summary>
		private Clue AddClue(Transform root, string name, params Evidence[] evidences)
		{
			var go = Node(name, root);
			var clue = go.AddComponent<Clue>().SetField("m_spriteName", name).SetField("m_summaryStringKey", "Clue_" + name);
			go.AddComponent<EvidenceSet>().SetField("m_items", evidences).SetField("m_autoAchieve", true);
			return clue;
		}

		/// <summary>
		/// The clue list sets the number of slots, which is two for both questions here. It also
		/// sets which clues answer the question: the analysis test shows prints plus lipstick
		/// failing and prints plus blood succeeding for WhoHeldTheKnife.
		/// </summary>
		private static Question AddQuestion(Transform root, string name, Vector3 marker, params Clue[] clues)
		{
			var q = Node(name, root).AddComponent<Question>().SetField("m_summaryStringKey", "Question_" + name)
				.SetField("m_clues", clues.ToList());
			// The marker point is a root object, so the marker vector becomes its world position.
			// The toast test expects the raised question's marker to sit within 0.01 of it.
			q.SetField("m_worldSpacePoint", Node(name + "Point", null, marker.x, marker.y).transform);
			return q;
		}

		private static T Reacting<T>(string name, string text, Interaction trigger) where T : Reaction
		{
			return Add<T>(name).SetField("m_text", text).SetField("m_trigger", trigger);
		}

		/// <summary>
		/// This reaction prints its text and claims the identity. The deduction's m_cutscene and
		/// the case's m_megaDeduction point at that identity, and the tests find the printed text
		/// in Logged.
		/// </summary>
		private static PrintToConsoleReaction Claimed(string text, RuntimeIdentity identity)
		{
			var reaction = Add<PrintToConsoleReaction>(text).SetField("m_text", text);
			reaction.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", identity);
			return reaction;
		}

		/// <summary>
		/// This is passed to Load here and again by the save test, which rebuilds the same level
		/// before the saved state is restored onto it.
		/// </summary>
		private void BuildLevel()
		{
			var camera = AddCamera();
			camera.gameObject.AddComponent<GenericEventHandler>();
			m_prefabs = new GameObject("Prefabs").transform;
			m_prefabs.gameObject.SetActive(false);
			var ui = new GameObject("UI").transform;
			// The UI is scaled by 0.01, so NGUI pixel sizes become world units: the 400 px toast
			// background is 4 units wide.
			ui.localScale = Vector3.one * 0.01f;

			// The case
			var atlas = Add<UIAtlas>("ClueIcons");
			// These sprite names match the clue names used by AddClue. Relevant clues show these
			// sprites in the menu, while irrelevant ones switch to "Solved".
			atlas.spriteList = new[] { "PrintMatch", "BloodType", "Lipstick" }.Select(n => new UISpriteData { name = n }).ToList();
			m_case = Add<CaseFile>("Investigation");
			var items = Node("Items", m_case.transform).transform;
			m_knife = Node("Knife", items).AddComponent<ItemHoldingEvidence>();
			m_prints = Node("Prints", m_knife.transform).AddComponent<Evidence>();
			m_blood = Node("Blood", m_knife.transform).AddComponent<Evidence>();
			m_glass = Node("Glass", items).AddComponent<ItemHoldingEvidence>();
			// The lipstick has no interaction of its own. It is discovered when the reaction that
			// claims m_labIdentity fires, which happens on LabResultIn below.
			m_lipstick = Node("Lipstick", m_glass.transform).AddComponent<Evidence>()
				.SetField("m_discoveryTriggers", new List<RuntimeIDReaction> { new RuntimeIDReaction { m_reaction = m_labIdentity } });
			m_saliva = Node("Saliva", m_glass.transform).AddComponent<Evidence>();
			var clues = Node("Clues", m_case.transform).transform;
			m_printClue = AddClue(clues, "PrintMatch", m_prints);
			m_bloodClue = AddClue(clues, "BloodType", m_blood);
			m_lipstickClue = AddClue(clues, "Lipstick", m_lipstick, m_saliva);
			var questions = Node("Questions", m_case.transform).transform;
			// The blood clue belongs to both questions. Because of this, answering WhoHeldTheKnife
			// alone must leave it relevant, as the deduction test asserts.
			m_whoHeld = AddQuestion(questions, "WhoHeldTheKnife", new Vector3(5.5f, -1.5f), m_printClue, m_bloodClue);
			m_whoDrank = AddQuestion(questions, "WhoDrankFromTheGlass", new Vector3(5.5f, -3f), m_lipstickClue, m_bloodClue);
			var deductions = Node("Deductions", m_case.transform).transform;
			// Only the weapon deduction has a cutscene, which prints "weapon flashback". The
			// motive deduction has none.
			m_weapon = Node("Weapon", deductions).AddComponent<Deduction>().SetField("m_questions", new List<Question> { m_whoHeld })
				.SetField("m_screenshotName", "WeaponShot").SetField("m_cutscene", m_weaponCutscene);
			m_motive = Node("Motive", deductions).AddComponent<Deduction>().SetField("m_questions", new List<Question> { m_whoDrank })
				.SetField("m_screenshotName", "MotiveShot");
			// The map layout is kept as an inactive template. Each deduction point sits 250 above
			// centre and its question point sits 120 below it.
			var map = Node("DeductionMapLayout", m_prefabs).transform;
			var weaponPoint = Node("WeaponPoint", map, -450f, 250f).AddComponent<DeductionMapDeductionPoint>().SetField("m_deduction", m_weapon);
			Node("WhoHeldPoint", weaponPoint.transform, 0f, -120f).AddComponent<DeductionMapQuestionPoint>().SetField("m_question", m_whoHeld);
			var motivePoint = Node("MotivePoint", map, -200f, 250f).AddComponent<DeductionMapDeductionPoint>().SetField("m_deduction", m_motive);
			Node("WhoDrankPoint", motivePoint.transform, 0f, -120f).AddComponent<DeductionMapQuestionPoint>().SetField("m_question", m_whoDrank);
			// The tests expect the last deduction to log "cracked it", then "epilogue" from the
			// mega deduction's claimed reaction, then "outro", in that order. A single deduction
			// logs none of these.
			m_case.SetField("m_itemsRoot", items.gameObject).SetField("m_cluesRoot", clues.gameObject)
				.SetField("m_questionsRoot", questions.gameObject).SetField("m_deductionsRoot", deductions.gameObject)
				.SetField("m_deductionMapPrefab", map.gameObject).SetField("m_clueIconAtlas", atlas).SetField("m_megaDeduction", m_epilogue)
				.SetField("m_crackedItReaction", Add<PrintToConsoleReaction>("CrackedIt").SetField("m_text", "cracked it"))
				.SetField("m_outroReaction", Add<PrintToConsoleReaction>("Outro").SetField("m_text", "outro"));
			Claimed("weapon flashback", m_weaponCutscene);
			Claimed("epilogue", m_epilogue);

			// What the player does in the scene: hold on the prints, swab the glass, get the lab's result, examine the knife
			m_hotspot = AddTarget("PrintsHotspot", -6.5f, 4f);
			var hold = m_hotspot.AddComponent<EvidenceDiscoveryInteraction>().SetField("m_evidence", m_prints)
				.SetField("m_scalarProperty", m_hotspot.AddComponent<ScalarProperty>());
			// This reaction sits on the same object and is triggered by the hold interaction. It
			// is what marks the prints as discovered.
			m_hotspot.AddComponent<EvidenceDiscoveryReaction>().SetField("m_evidence", m_prints).SetField("m_trigger", hold);
			m_swab = Add<ManualInteraction>("Swab");
			// The swab discovers only the saliva. The lipstick on the same glass has to wait for
			// the lab result.
			m_swab.gameObject.AddComponent<EvidenceDiscoveryReaction>().SetField("m_evidence", m_saliva).SetField("m_trigger", m_swab);
			m_labResult = Add<ManualInteraction>("LabResult");
			Reacting<PrintToConsoleReaction>("LabResultIn", "lab result", m_labResult).gameObject
				.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", m_labIdentity);
			m_examine = Add<ManualInteraction>("Examine");
			// A single Examine fire both raises WhoHeldTheKnife, through this reaction, and
			// discovers the blood clue, through the ClueDiscoveryReaction on the next line. The
			// blood evidence itself stays undiscovered.
			m_whoHeld.SetField("m_raisedUpon", Reacting<PrintToConsoleReaction>("KnifeExamined", "knife examined", m_examine));
			Add<ClueDiscoveryReaction>("BloodOnKnife").SetField("m_clue", m_bloodClue).SetField("m_trigger", m_examine);

			// The toasts
			var clueView = Prefab<ClueView>("ClueView");
			var clueSprite = clueView.gameObject.AddComponent<UISprite>();
			clueSprite.SetDimensions(80, 80);
			clueView.SetField("m_background", clueSprite).SetField("m_colorWhenSelected", Color.yellow)
				.SetField("m_atlasWhenIrrelevant", atlas).SetField("m_spriteWhenIrrelevant", "Solved");
			var toast = Prefab<MultiToast>("MultiToast");
			toast.gameObject.AddComponent<Animation>();
			toast.SetField("m_grid", Child<UIGrid>(toast, "Grid")).SetField("m_title", Localised(toast, "Title", 0f, 60f))
				.SetField("m_background", Box(Node("Background", toast.transform), 400f, 100f)).SetField("m_clueViewPrefab", clueView)
				.SetField("m_questionPrefab", Prefab<UIWidget>("QuestionToastIcon"));
			// The toast spawns under m_toastSpawn. The toast test deactivates that point so that
			// several discoveries arrive in one toast. The factory identity lets the toast hand
			// its question to the clue matcher factory claimed below.
			Add<ClueDiscoveryToastListener>("Toasts").SetField("m_spawnPoint", (m_toastSpawn = Node("ToastSpawn", ui, 0f, 430f)).transform)
				.SetField("m_multiToastPrefab", toast).SetField("m_clueMatcherFactory", m_factoryIdentity);

			// The clue matcher
			var slot = Prefab<ClueSlot>("ClueSlot");
			slot.gameObject.AddComponent<UIWidget>();
			Box(slot.gameObject, 100f, 100f);
			// Caught clues sit at z of -1, in front of the slot's background. The close button's
			// locator is 90 px to the right.
			slot.SetField("m_background", Child<UISprite>(slot, "Background"))
				.SetField("m_transformForCaughtClues", Node("Caught", slot.transform, 0f, 0f, -1f).transform)
				.SetField("m_closeButtonLocator", Child<UIWidget>(slot, "CloseLocator", 90f, 0f));
			var closeButton = Prefab<ClueSlotCloseButton>("CloseButton");
			Box(closeButton.gameObject, 30f, 30f);
			var questionSlot = Prefab<QuestionClueSlot>("QuestionClueSlot");
			questionSlot.gameObject.AddComponent<UIWidget>();
			// An empty slot's label shows the localised m_dropClueHereKey, which the slot test
			// reads as "Drop a clue here".
			questionSlot.SetField("m_slotPrefab", slot).SetField("m_clueSlotLocator", Node("Locator", questionSlot.transform).transform)
				.SetField("m_label", Localised(questionSlot, "Label", -200f, 0f)).SetField("m_arrow", Child<UISprite>(questionSlot, "Arrow"))
				.SetField("m_hoveredSlotHighlight", Child<UISprite>(questionSlot, "Hover")).SetField("m_closeButtonPrefab", closeButton)
				.SetField("m_dropClueHereKey", "FrontEnd_ClueMatcher_DropClueHere");
			var analysis = Node("Analysis", m_prefabs).AddComponent<QuestionAnalysisSummary>();
			// The tick shows "Exclamation" after a failed analysis. The result label reads "One of
			// these clues is right." or "Question solved!".
			analysis.SetField("m_background", Child<UISprite>(analysis, "Background")).SetField("m_staticPart", Child<UIWidget>(analysis, "Static"))
				.SetField("m_analysisPart", Child<UIWidget>(analysis, "Analysing")).SetField("m_label", Localised(analysis, "Result", 0f, 0f))
				.SetField("m_tick", Child<UISprite>(analysis, "Tick")).SetField("m_tickWhenUnanswered", "Exclamation")
				.SetField("m_tickWhenAnswered", "Tick").SetField("m_progressBar", Child<UIProgressBar>(analysis, "Dial"));
			var slots = Prefab<QuestionClueSlots>("QuestionClueSlots");
			slots.gameObject.AddComponent<UIWidget>();
			// The analysis test expects the slots' close buttons to be off while an analysis runs.
			slots.gameObject.AddComponent<QuestionClueSlotsDisableSlotsForAnalysis>();
			analysis.transform.parent = slots.transform;
			analysis.transform.localPosition = new Vector3(0f, -300f, 0f);
			var slotGrid = Child<UIGrid>(slots, "Contents");
			slotGrid.gameObject.AddComponent<UIWidget>();
			// One cell per line with a height of 120 stacks the question's slots vertically.
			slotGrid.maxPerLine = 1;
			slotGrid.cellHeight = 120f;
			slots.SetField("m_heading", Localised(slots, "Heading", 0f, 80f)).SetField("m_questionClueSlotPrefab", questionSlot)
				.SetField("m_contents", slotGrid).SetField("m_socialMediaButton", Child<UISprite>(slots, "Share"))
				.SetField("m_answeredQuestionSlotBg", Child<UISprite>(slots, "AnsweredBackground"))
				.SetField("m_answeredAnalysisSlotBg", Child<UISprite>(slots, "AnsweredAnalysisBackground"))
				.SetField("m_answeredQuestionSlotColor", Color.green).SetField("m_analysis", analysis);
			// Once the question is answered, this component tints the Frame sprite green. The
			// deduction test reads that colour back when it reopens the matcher.
			slots.gameObject.AddComponent<QuestionClueSlotsGreenWhenAnswered>()
				.SetField("m_sprites", new List<UISprite> { Child<UISprite>(slots, "Frame") }).SetField("m_green", Color.green);
			var tooltip = Prefab<ClueTooltip>("Tooltip");
			// The badge test sees the tooltip with the clue's summary key as soon as the press
			// lands. The tooltip is still there 0.3 s later and gone two frames after release.
			tooltip.SetField("m_label", Localised(tooltip, "Text", 0f, 0f)).SetField("m_gracePeriod", 0.2f)
				.SetField("m_dragThreshold", 50f).SetField("m_up", 100f);
			var menu = Prefab<ClueMenu>("ClueMenu");
			menu.gameObject.AddComponent<UIWidget>();
			menu.gameObject.AddComponent<ClueMenuTooltipListener>().SetField("m_toolTipPrefab", tooltip);
			menu.gameObject.AddComponent<ClueMenuDiscoveredCounter>().SetField("m_label", Localised(menu, "Counter", 0f, 100f));
			var menuGrid = Child<UIGrid>(menu, "Contents", -480f, 0f);
			menuGrid.cellWidth = 120f;
			menu.SetField("m_viewPrefab", clueView).SetField("m_contents", menuGrid).SetField("m_clueSlotPrefab", slot)
				.SetField("m_scrollView", menu.gameObject.AddComponent<UIScrollView>()).SetField("m_alphaForOthers", 0.5f);
			var questionIcon = Prefab<DeductionMapQuestionIcon>("QuestionIcon");
			questionIcon.gameObject.AddComponent<UISprite>();
			Box(questionIcon.gameObject, 60f, 60f);
			// The deduction test expects an answered question's map icon to use the "Answered"
			// sprite.
			questionIcon.SetField("m_unraisedSpriteName", "Unraised").SetField("m_raisedSpriteName", "Raised")
				.SetField("m_answeredSpriteName", "Answered").SetField("m_selectionHighlight", Node("Highlight", questionIcon.transform));
			var deductionIcon = Prefab<DeductionMapDeductionIcon>("DeductionIcon").SetField("m_lockedSpriteName", "Locked");
			deductionIcon.gameObject.AddComponent<UISprite>();
			Box(deductionIcon.gameObject, 100f, 100f);
			var line = Prefab<DeductionMapConnectingLine>("Line");
			line.SetField("m_line", line.gameObject.AddComponent<UISprite>()).SetField("m_height", 4);
			var matcher = Prefab<ClueMatcher>("ClueMatcher");
			matcher.gameObject.AddComponent<UIWidget>();
			var questionCount = Localised(matcher, "QuestionCount", 0f, 480f);
			// Only this label is given a key here. It reads "Questions 1/2" when one of the two
			// questions is raised.
			questionCount.GetComponent<NGUILocaliser>().SetField("m_key", "FrontEnd_ClueMatcher_QuestionsHeading");
			matcher.gameObject.AddComponent<ClueMatcherQuestionCountLabel>().SetField("m_label", questionCount);
			matcher.SetField("m_deductionMap", Child<DeductionMap>(matcher, "DeductionMap").SetField("m_questionIconPrefab", questionIcon)
					.SetField("m_deductionIconPrefab", deductionIcon).SetField("m_questionConnectingLinePrefab", line))
				.SetField("m_clueMenuPrefab", menu).SetField("m_clueMenuSpawnPoint", Child<UIWidget>(matcher, "ClueMenuSpawn", 0f, -350f))
				.SetField("m_clueSlotsPrefab", slots).SetField("m_clueSlotsSpawnPoint", Node("ClueSlotsSpawn", matcher.transform, 300f, 250f).transform)
				.SetField("m_closeButton", Box(Node("Close", matcher.transform, 650f, 480f), 60f, 60f));

			// The flashback viewer, the question markers, and what opens the clue matcher
			var flashback = Node("Flashback", ui).AddComponent<FlashbackViewer>();
			var panel = Node("Summary", flashback.transform);
			m_continue = Node("Continue", panel.transform, 0f, -200f);
			Box(m_continue, 200f, 80f);
			flashback.SetField("m_summaryPanel", panel).SetField("m_screenshot", Child<UISprite>(panel.transform, "Screenshot"))
				.SetField("m_lines", Child<UIGrid>(panel.transform, "Lines")).SetField("m_linePrefab", Prefab<UILabel>("Line"))
				.SetField("m_continueButton", m_continue.GetComponent<BoxCollider>());
			panel.SetActive(false);
			m_markers = Node("QuestionMarkers", ui);
			var marker = Prefab<RaisedQuestionIcon>("Marker").SetField("m_answeredSprite", "Answered");
			marker.gameObject.AddComponent<UISprite>();
			marker.gameObject.AddComponent<CrimeLab.Investigation.EvidencePanel.EvidencePanelVisibility>();
			Box(marker.gameObject, 60f, 60f);
			// This root factory is the one the toast reaches through m_factoryIdentity and the one
			// the markers open. The markers are disabled while its matcher is open.
			m_factory = Node("ClueMatcherFactory", null).AddComponent<ClueMatcherFactory>().SetField("m_prefab", matcher)
				.SetField("m_spawnPoint", ui).SetField("m_disableThese", new[] { m_markers });
			m_factory.gameObject.AddComponent<ClueMatcherCutsceneListener>().SetField("m_flashbackViewer", flashback);
			m_factory.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", m_factoryIdentity);
			m_markers.AddComponent<ClueMatcherQuestionIconListener>().SetField("m_factory", m_factory).SetField("m_iconPrefab", marker)
				.SetField("m_UICam", camera.GetComponent<UICamera>()).SetField("m_dontDrawWhenOccludedBy", (LayerMask)(1 << 8));
			// The button carries its own factory with the same template, so clicking it opens a
			// clue matcher directly. Which question it opens on is checked by the button tests.
			var button = AddTarget("ClueMatcherButton", -6.5f, -4.8f);
			button.AddComponent<ClueMatcherFactory>().SetField("m_prefab", matcher).SetField("m_spawnPoint", ui)
				.SetField("m_disableThese", new[] { m_markers });
			var glow = Child<UISprite>(button.transform, "Glow");
			glow.gameObject.AddComponent<Animation>();
			var counter = Child<ClueMatcherButtonCounter>(button.transform, "Counter");
			counter.SetField("m_label", Child<UILabel>(counter, "Count"));
			// The badge test expects "3" after Examine, the swab and the lab result. That count is
			// the blood clue, the raised WhoHeldTheKnife question and the lipstick clue.
			m_button = button.AddComponent<ClueMatcherButton>().SetField("m_glow", glow).SetField("m_counter", counter);
		}

		#endregion

		#region Playing it

		/// <summary>
		/// Each step advances one frame. The tests use a few steps wherever queued events have to
		/// settle.
		/// </summary>
		private static void Steps(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				PlayerLoop.Step();
			}
		}

		/// <summary>
		/// Every clue is found and both questions raised, announced by the toast, which the player then dismisses.
		/// </summary>
		private void RevealAll()
		{
			// The clues are discovered directly rather than through their evidence, so the
			// evidence flags stay as they were. Three frames let the toast appear, the dismissal
			// closes it, and three more frames let it go.
			m_case.DEBUG_DiscoverAllClues();
			m_whoHeld.RequestRaise();
			m_whoDrank.RequestRaise();
			Steps(3);
			DismissToastsAndMonologues.Raise();
			Steps(3);
		}

		/// <summary>
		/// This returns null when no clue matcher exists, and the tests use that to confirm it has
		/// closed.
		/// </summary>
		private static ClueMatcher Matcher
		{
			get { return Object.FindObjectOfType<ClueMatcher>(); }
		}

		/// <summary>
		/// The index follows the question's slot collection, in the order of its clues.
		/// </summary>
		private static ClueSlot SlotOf(int index)
		{
			return Matcher.QuestionClueSlots.QuestionClueSlotCollection.ElementAt(index).ClueSlot;
		}

		private static GameObject CloseButtonOf(int index)
		{
			return SlotOf(index).GetComponentsInChildren<ClueSlotCloseButton>(true).Single().gameObject;
		}

		private static ClueView MenuViewOf(Clue clue)
		{
			return Matcher.GetComponentInChildren<ClueMenu>().Slots.First(s => s.Clue == clue).ClueView;
		}

		private static DeductionMapQuestionIcon IconOf(Question q)
		{
			return Matcher.DeductionMap.QuestionIcons.First(icon => icon.Question == q);
		}

		private static string TextOf(Component component, string child)
		{
			return component.GetComponentsInChildren<UILabel>().First(label => label.name == child).text;
		}

		/// <summary>
		/// The 0.6 s run lets the matcher finish opening. The tests wait the same time after clicks
		/// that open it.
		/// </summary>
		private void OpenClueMatcher(Question q)
		{
			m_factory.MakeClueMatcher(m_case, q);
			PlayerLoop.Run(0.6f);
		}

		/// <summary>
		/// Drags the clue from the clue menu onto a slot of the question: up first, as the menu's drags are vertical.
		/// </summary>
		private static void DragIntoSlot(Clue clue, int index)
		{
			// The pointer is pressed, lifted 20 px, then moved through 11 evenly spaced points
			// before release. For example, a drag from (100,50) to (300,400) starts at (100,70),
			// and step 5 lands on (200,235).
			Vector2 from = ScreenPointOf(MenuViewOf(clue).gameObject);
			Vector2 to = ScreenPointOf(SlotOf(index).gameObject);
			Mouse(from, true);
			from += new Vector2(0f, 20f);
			for (int step = 0; step <= 10; step++)
			{
				Mouse(from + (to - from) * (step / 10f), true);
			}
			Mouse(to, false);
			PlayerLoop.Step();
		}

		/// <summary>
		/// Clue i goes into slot i. Once the last slot is filled, the analysis starts at once.
		/// </summary>
		private static void Fill(params Clue[] clues)
		{
			for (int i = 0; i < clues.Length; i++)
			{
				DragIntoSlot(clues[i], i);
			}
		}

		#endregion

		[Fact]
		public void EvidenceIsDiscoveredByHoldingByAReactionAndByARuntimeTriggerAndACompletedSetAsksForItsClue()
		{
			var requested = new List<Clue>();
			var discovered = new List<Evidence>();
			int cancelled = 0, glassDone = 0, setsIncomplete = 0;
			// These handlers record the case-wide events, while the counters track the per-item
			// and per-evidence events.
			m_case.ClueDiscoveryRequested += requested.Add;
			m_case.EvidenceDiscovered += discovered.Add;
			m_knife.CancelledEvidenceDiscovery += e => cancelled++;
			m_glass.AllEvidencesDiscovered += () => glassDone++;
			m_saliva.DiscoveryNonComplete += () => setsIncomplete++;

			// A one-second hold is too short. Releasing early cancels the discovery once and
			// leaves the prints undiscovered.
			Mouse(ScreenPointOf(m_hotspot), true);
			PlayerLoop.Run(1f);
			Mouse(ScreenPointOf(m_hotspot), false);
			Assert.False(m_prints.IsDiscovered);
			Assert.Equal(1, cancelled);
			Mouse(ScreenPointOf(m_hotspot), true);
			PlayerLoop.Run(2.7f);
			Mouse(ScreenPointOf(m_hotspot), false);
			Assert.True(m_prints.IsDiscovered);
			// Finding the prints completes PrintMatch's single-evidence set, so that clue is
			// requested.
			Assert.Equal(new[] { m_printClue }, requested);

			m_swab.Fire();
			PlayerLoop.Run(0.2f);
			Assert.True(m_saliva.IsDiscovered);
			// The saliva alone leaves the Lipstick set incomplete, so no second clue is asked for
			// yet.
			Assert.Equal(1, setsIncomplete);
			Assert.Single(requested);

			// The lab result fires the reaction claiming m_labIdentity, which discovers the
			// lipstick. The glass then has all of its evidence and the Lipstick clue is requested.
			m_labResult.Fire();
			PlayerLoop.Run(0.2f);
			Assert.Equal(new[] { m_prints, m_saliva, m_lipstick }, discovered);
			Assert.Equal(1, glassDone);
			Assert.Equal(new[] { m_printClue, m_lipstickClue }, requested);
			Assert.False(m_blood.IsDiscovered);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheToastAnnouncesNewCluesAndQuestionsAndTheQuestionsMarkerOpensTheClueMatcherOnIt()
		{
			// With the spawn point off, the toast is held back while the Examine, swab and lab
			// results pile up. They then appear in one toast.
			m_toastSpawn.SetActive(false);
			m_examine.Fire();
			Steps(3);
			m_swab.Fire();
			m_labResult.Fire();
			Steps(3);
			m_toastSpawn.SetActive(true);
			Steps(3);
			var toast = Object.FindObjectsOfType<MultiToast>().Single();
			Assert.True(m_lipstickClue.IsDiscovered);
			Assert.Equal("New discoveries", TextOf(toast, "Title"));
			Assert.True(m_bloodClue.IsDiscovered);
			Assert.True(m_whoHeld.IsRaised);
			Assert.Same(m_whoHeld, toast.QuestionForClueMatcher);
			// The markers appear only after the toast has been dismissed.
			Assert.Empty(m_markers.GetComponentsInChildren<RaisedQuestionIcon>());

			DismissToastsAndMonologues.Raise();
			Steps(3);
			// Unity's overloaded equality makes a destroyed toast compare equal to null.
			// Assert.Null would check the plain reference instead.
			Assert.True(toast == null);
			var marker = m_markers.GetComponentsInChildren<RaisedQuestionIcon>().Single();
			Assert.InRange((marker.transform.position - m_whoHeld.WorldSpacePoint.position).magnitude, 0f, 0.01f);
			var wall = AddTarget("Wall", 5.5f, -1.5f);
			wall.transform.position = m_whoHeld.WorldSpacePoint.position * 0.5f + new Vector3(0f, 0f, -5f);
			// Layer 8 matches the markers' occlusion mask, so this wall counts as blocking. It is
			// placed halfway along the point's position and moved 5 along z.
			wall.layer = 8;
			PlayerLoop.Step();
			Assert.False(marker.collider.enabled, "a marker behind a wall can't be tapped");
			// Two frames after the wall is removed, the marker can be tapped again.
			Object.Destroy(wall);
			Steps(2);

			Click(marker.gameObject);
			PlayerLoop.Run(0.6f);
			Assert.NotNull(Matcher);
			Assert.Same(m_whoHeld, Matcher.QuestionClueSlots.Question);
			Assert.False(marker.gameObject.activeInHierarchy, "the markers are off while the clue matcher is open");
			Click(Matcher.CloseButton.gameObject);
			Steps(2);
			Assert.Null(Matcher);
			Assert.True(marker.gameObject.activeInHierarchy);
			Assert.Empty(Errors);
		}

		[Fact]
		public void PickingAQuestionBuildsItsSlotsDraggingAClueFillsOneAndItsCloseButtonEmptiesIt()
		{
			RevealAll();
			OpenClueMatcher(m_whoHeld);
			// Clicking the other question's map icon switches the slots to that question.
			Click(IconOf(m_whoDrank).gameObject);
			PlayerLoop.Step();
			var slots = Matcher.QuestionClueSlots;
			Assert.Same(m_whoDrank, slots.Question);
			Assert.Equal("Question_WhoDrankFromTheGlass", TextOf(slots, "Heading"));
			Assert.Equal(2, slots.QuestionClueSlotCollection.Count());
			Assert.False(CloseButtonOf(0).activeSelf);

			DragIntoSlot(m_lipstickClue, 0);
			// SuggestedClues mirrors the slots, with null for each empty slot.
			Assert.Equal(new[] { m_lipstickClue, null }, m_whoDrank.SuggestedClues);
			// The label sits two levels above the slot: the slot is under the locator, which is
			// under the question slot.
			Assert.Equal("Clue_Lipstick", TextOf(SlotOf(0).transform.parent.parent, "Label"));
			Assert.Same(m_lipstickClue, SlotOf(0).Clue);
			Assert.True(m_lipstickClue.IsInSlot);
			Assert.True(MenuViewOf(m_lipstickClue).IsSelected);
			Assert.True(CloseButtonOf(0).activeSelf);

			Click(CloseButtonOf(0));
			Steps(2);
			Assert.Equal(new Clue[] { null, null }, m_whoDrank.SuggestedClues);
			Assert.Null(SlotOf(0).Clue);
			Assert.False(m_lipstickClue.IsInSlot);
			Assert.False(CloseButtonOf(0).activeSelf);
			Assert.Equal("Drop a clue here", TextOf(SlotOf(0).transform.parent.parent, "Label"));
			Assert.Empty(Errors);
		}

		/// <summary>
		/// Print plus lipstick is the wrong pair for WhoHeldTheKnife. Print plus blood answers it.
		/// </summary>
		[Fact]
		public void AnalysisOfFullSlotsReportsFailureForTheWrongCluesAndAnswersTheQuestionForTheRightOnes()
		{
			RevealAll();
			OpenClueMatcher(m_whoHeld);
			var failed = 0;
			m_case.QuestionAnalysisEndedWithFailure += q => failed++;
			var analysis = Matcher.QuestionClueSlots.AnalysisSummary;

			Fill(m_printClue, m_lipstickClue);
			// The analysis begins the moment the second slot is filled, with input blocked and the
			// close buttons off.
			Assert.True(UICamera.eventHandler == null, "input is blocked while analysing");
			Assert.False(CloseButtonOf(1).activeSelf);
			// A 3.5-second run is enough for the analysis to finish.
			PlayerLoop.Run(3.5f);
			Assert.Equal(1, failed);
			Assert.False(m_whoHeld.IsAnswered);
			Assert.Equal("One of these clues is right.", TextOf(analysis, "Result"));
			Assert.Equal("Exclamation", analysis.GetComponentsInChildren<UISprite>().First(s => s.name == "Tick").spriteName);
			Assert.NotNull(UICamera.eventHandler);

			// Clearing slot 1 and dragging in the blood clue starts a new analysis on the right
			// pair.
			Click(CloseButtonOf(1));
			DragIntoSlot(m_bloodClue, 1);
			PlayerLoop.Run(3.5f);
			Assert.True(m_whoHeld.IsAnswered);
			Assert.Equal(1, failed);
			Assert.Equal("Question solved!", TextOf(analysis, "Result"));
			Assert.Equal("Answered", IconOf(m_whoHeld).GetComponent<UISprite>().spriteName);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AnsweredQuestionsMakeTheirDeductionsAndTheLastCompletesTheCaseFromTheMarkerOrTheButtonWhileCluesNoLongerNeededBecomeIrrelevant()
		{
			RevealAll();
			var made = new List<Deduction>();
			m_case.DeductionMade += made.Add;
			OpenClueMatcher(m_whoDrank);
			// This suggestion for the other question is cleared later, once the prints stop being
			// relevant.
			DragIntoSlot(m_printClue, 0);

			Click(IconOf(m_whoHeld).gameObject);
			Fill(m_printClue, m_bloodClue);
			// The reference is kept because Matcher looks the matcher up again, and it is
			// destroyed after the flashback.
			var matcher = Matcher;
			PlayerLoop.Run(3.5f);
			Assert.Equal(new[] { m_weapon }, made);
			// The prints are needed only by the answered question, so they become irrelevant. The
			// blood is still needed.
			Assert.False(m_printClue.IsRelevant);
			Assert.True(m_bloodClue.IsRelevant, "the blood is still needed for the glass");
			Assert.Equal(new Clue[] { null, null }, m_whoDrank.SuggestedClues);

			// A further 1.5 s lets the weapon flashback replace the matcher.
			PlayerLoop.Run(1.5f);
			Assert.False(matcher.gameObject.activeSelf, "the flashback replaces the clue matcher");
			Assert.Contains("weapon flashback", Logged);
			Click(m_continue);
			Steps(2);
			Assert.True(matcher == null);
			// One deduction out of two does not complete the case.
			Assert.DoesNotContain("cracked it", Logged);

			Click(m_button.gameObject);
			PlayerLoop.Run(0.6f);
			Assert.Same(m_whoHeld, Matcher.QuestionClueSlots.Question);
			Assert.Equal(Color.green, Matcher.QuestionClueSlots.GetComponentsInChildren<UISprite>().First(s => s.name == "Frame").color);
			Assert.True(m_bloodClue.IsRelevant, "showing the answered question keeps its clues' relevance");
			// The irrelevant prints show the "Solved" sprite, while the still-relevant blood keeps
			// its own sprite.
			Assert.Equal("Solved", MenuViewOf(m_printClue).GetComponent<UISprite>().spriteName);
			Assert.Equal("BloodType", MenuViewOf(m_bloodClue).GetComponent<UISprite>().spriteName);
			Click(IconOf(m_whoDrank).gameObject);
			Fill(m_lipstickClue, m_bloodClue);
			// Five seconds covers the analysis and the last deduction. The blood clue then becomes
			// irrelevant because both of its questions are answered.
			PlayerLoop.Run(5f);
			Assert.Equal(new[] { m_weapon, m_motive }, made);
			Assert.True(m_case.IsCompleted);
			Assert.False(m_bloodClue.IsRelevant);
			Click(m_continue);
			PlayerLoop.Run(0.5f);
			Assert.Equal(new[] { "cracked it", "epilogue", "outro" }, Logged.Where(l => l == "cracked it" || l == "epilogue" || l == "outro"));
			Assert.Null(Matcher);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheBadgeCountsNewItemsTheCountersAndTooltipShowTheirText()
		{
			// The glow is the button's only child with an Animation, including inactive children.
			var glow = m_button.GetComponentsInChildren<Animation>(true).Single().gameObject;
			var counter = m_button.GetComponentsInChildren<ClueMatcherButtonCounter>(true).Single().gameObject;
			Assert.False(counter.activeSelf);
			m_examine.Fire();
			Steps(3);
			// The toast from Examine is dismissed before the second batch arrives.
			DismissToastsAndMonologues.Raise();
			m_swab.Fire();
			m_labResult.Fire();
			Steps(3);
			Assert.True(counter.activeSelf);
			Assert.True(glow.activeSelf);
			Assert.Equal("3", counter.GetComponentInChildren<UILabel>().text);

			Click(m_button.gameObject);
			PlayerLoop.Run(0.6f);
			Assert.False(counter.activeSelf);
			Assert.False(glow.activeSelf);
			// Only WhoHeldTheKnife is raised so far. The blood and lipstick clues are two of the
			// three clues.
			Assert.Equal("Questions 1/2", TextOf(Matcher, "QuestionCount"));
			Assert.Equal("Clues 2/3", TextOf(Matcher, "Counter"));

			var view = MenuViewOf(m_lipstickClue);
			Mouse(ScreenPointOf(view.gameObject), true);
			var tooltip = Object.FindObjectOfType<ClueTooltip>();
			Assert.Equal("Clue_Lipstick", TextOf(tooltip, "Text"));
			PlayerLoop.Run(0.3f);
			Assert.NotNull(Object.FindObjectOfType<ClueTooltip>());
			Mouse(ScreenPointOf(view.gameObject), false);
			Steps(2);
			Assert.Null(Object.FindObjectOfType<ClueTooltip>());
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheButtonOpensTheClueMatcherOnTheLatestRaisedQuestion()
		{
			// Only WhoDrankFromTheGlass is raised, with none of its clues found, and the button
			// opens the matcher on it.
			m_whoDrank.RequestRaise();
			Steps(3);
			DismissToastsAndMonologues.Raise();
			Steps(3);
			Click(m_button.gameObject);
			PlayerLoop.Run(0.6f);
			Assert.Same(m_whoDrank, Matcher.QuestionClueSlots.Question);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheInvestigationsStateIsSavedAndRestoredWithTheLevel()
		{
			m_swab.Fire();
			m_labResult.Fire();
			Steps(2);
			DismissToastsAndMonologues.Raise();
			// RevealAll finds the clues without their evidence, and the knife is then marked
			// discovered directly.
			RevealAll();
			m_knife.MarkDiscovered();
			OpenClueMatcher(m_whoHeld);
			Fill(m_printClue, m_bloodClue);
			PlayerLoop.Run(5f);
			// The saved state must include the answered question, its slot contents and the weapon
			// deduction.
			SceneCapture.SaveScene();

			// Reloading rebuilds the level, so every field now refers to a new object with the
			// restored state.
			Load("Level", BuildLevel);
			PlayerLoop.Step();
			// Only the saliva and lipstick were discovered as evidence. The other clues came from
			// DEBUG_DiscoverAllClues, which leaves their evidence undiscovered.
			Assert.Equal(new[] { false, false, true, true }, new[] { m_prints, m_blood, m_lipstick, m_saliva }.Select(e => e.IsDiscovered));
			Assert.True(m_knife.HasBeenDiscovered);
			// The glass's flag stays false even though both of its evidences were found, while
			// MarkDiscovered set the knife's.
			Assert.False(m_glass.HasBeenDiscovered);
			Assert.True(m_printClue.IsDiscovered && m_bloodClue.IsDiscovered);
			Assert.False(m_printClue.IsRelevant);
			Assert.True(m_bloodClue.IsRelevant);
			Assert.True(m_whoHeld.IsAnswered && m_whoDrank.IsRaised);
			Assert.False(m_whoDrank.IsAnswered);
			Assert.True(m_weapon.IsDeduced);
			Assert.False(m_motive.IsDeduced);
			// One marker is restored for each of the two raised questions.
			Assert.Equal(2, m_markers.GetComponentsInChildren<RaisedQuestionIcon>().Length);

			OpenClueMatcher(m_whoHeld);
			Assert.Equal(new[] { m_printClue, m_bloodClue }, new[] { SlotOf(0).Clue, SlotOf(1).Clue });
			var weapon = Matcher.DeductionMap.DeductionIcons.Single(d => d.Deduction == m_weapon);
			// The weapon deduction is already made, so its icon is unveiled and clicking it
			// replays the summary. The summary lists the question first, then its clues in slot
			// order.
			Assert.True(weapon.IsUnveiled);
			var matcher = Matcher;
			Click(weapon.gameObject);
			PlayerLoop.Run(0.2f);
			Assert.False(matcher.gameObject.activeSelf);
			Assert.Equal(new[] { "Question_WhoHeldTheKnife", "Clue_PrintMatch", "Clue_BloodType" },
				m_continue.transform.parent.GetComponentsInChildren<UILabel>().Select(l => l.text));
			Click(m_continue);
			// The matcher was only hidden for the replay, so Continue makes it active again
			// instead of destroying it.
			Assert.True(matcher.gameObject.activeSelf);
			Assert.Empty(Errors);
		}
	}
}
