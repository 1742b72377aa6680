/*
 * Runs a checkpointed tutorial coroutine and per-prestige conversation triggers. Update steps
 * TutCoordinator once per frame. For the current prestige loop, it also advances a saved
 * "ConvTriggers" counter past every trigger whose tower requirement is met, then starts that
 * trigger's conversation once a conversation busy token is active. ConversationExecution walks a
 * conversation line by line: lines spoken by References.Internal act as wait conditions or as
 * commands parsed by ExecuteCommand, and other lines become DialogManager speeches. Tutorial
 * progress is kept as tutorialId, which IsSkip only raises. Serialize reads or writes it, together
 * with the counters, dynamic state bits and tutState flags, in a fixed order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

#pragma warning disable

public class Coordinator : MonoBehaviour
{
	#region types
	/// <summary>
	/// Checkpoint id of the rank section in TutCoordinator; HasPassed(TutorialTQId) is true once
	/// tutorialId reaches 30.
	/// </summary>
	public const int TutorialTQId = 30;
	/// <summary>
	/// TutCoordinator passes this to IsSkip as its last step, so a finished or skipped tutorial
	/// leaves tutorialId at 200 or more.
	/// </summary>
	public const int TutorialFinishId = 200;

	/// <summary>
	/// Bits kept in tutState: TavernVisit lets the tavern-visit conversation start only once, and
	/// TavernCompleteDlg makes NotifyResume play the tavern return conversation.
	/// </summary>
	public const uint StateFlag_TavernVisit = (1 << 0);
	public const uint StateFlag_TavernCompleteDlg = (1 << 1);

	/// <summary>
	/// NotifyPrestige clears this mask from tutState; it equals StateFlag_TavernVisit, so after a
	/// prestige the tavern-visit conversation can play again.
	/// </summary>
	public const uint StateClear_Prestige = (1 << 0);

	/// <summary>
	/// Plays one selected ConversationData line by line. convId is the current line, starting at
	/// -1, and dialog holds the current line's speech or default when there is none. Callers poll
	/// it each frame, mostly through the implicit bool, and Dispose it to flush remaining command
	/// lines.
	/// </summary>
	public class ConversationExecution : IDisposable
	{
		public readonly Coordinator Coordinator;
		public readonly Conversation Conversation;
		public readonly ConversationData Data;

		/// <summary>
		/// Index of the last spoken line after MakeNonSkippable; -1 lets IsWaiting(float) force
		/// past any line, and ExecuteDlg passes -1 to BeginSpeech for this line.
		/// </summary>
		public int NonSkippableId = -1;

		int convId = -1;
		DialogInstance dialog;
		/// <summary>
		/// Time.time when convId last advanced; "delay N" lines measure from here.
		/// </summary>
		float itemBeginTime;

		public object Context;
		public int ContextArgument;
		
		/// <summary>
		/// The UI element a tap command expects the player to reach; Update and NotifyButtonPressed
		/// call Next once that element is active or pressed.
		/// </summary>
		public Component WaitingComponent;

		public ConversationExecution (Coordinator coordinator, Conversation conversation, bool cancelable)
		{
			this.Coordinator = coordinator;
			this.Conversation = conversation;
			// A conversation is selected once here; every later step reads the same Data.
			this.Data = conversation.Select ();
			if (!cancelable)
				MakeNonSkippable ();
		}
		/// <summary>
		/// Keeps the highest index whose speaker is not Internal; for lines [Internal, A, Internal,
		/// B, Internal] NonSkippableId becomes 3.
		/// </summary>
		public void MakeNonSkippable ()
		{
			for (var i = 0; i < Data.Instances.Length; i++) {
				if (Data.Instances [i].Character.Character != Coordinator.References.Internal)
					NonSkippableId = i;
			}
		}

		/// <summary>
		/// Polls normally first. If the current speech has been active longer than timeout and the
		/// current line comes before NonSkippableId (or none is set), it forces the next line: a
		/// wait or command line keeps waiting, and a spoken line starts its speech. Running out of
		/// lines returns false.
		/// </summary>
		public bool IsWaiting (float timeout)
		{
			if (!IsWaiting (false)) return false;
			if (dialog.Coordinator != null && dialog.Instance.TimeSinceActive > timeout) {
				if (NonSkippableId == -1 || convId < NonSkippableId) {
					if (!IterateNext ())
						return false;
					if (ExecuteWait ())
						return true;
					if (ExecuteCmd ())
						return true;
					if (ExecuteDlg ())
						return true;
				}
			}
			return true;
		}
		/// <summary>
		/// Waits while the current speech is active or the current Internal line is an unmet wait.
		/// Otherwise it advances: consecutive command lines run in one call (capped at 1000), and
		/// it stops at a wait line or after starting one speech. Past the last line it returns
		/// alwaysTrue, false by default, which ends while (conv) loops.
		/// </summary>
		public bool IsWaiting (bool alwaysTrue = false)
		{
			if (dialog.Coordinator != null && dialog.IsWaiting () == true)
				return true;
			if (ExecuteWait () == true)
				return true;
			for (var i = 0; i < 1000; i++) {
				if (!IterateNext ())
					return alwaysTrue;
				if (ExecuteWait ())
					break;
				if (ExecuteCmd ())
					continue;
				ExecuteDlg ();
				break;
			}
			return true;
		}
		/// <summary>
		/// Advances unconditionally without checking wait conditions, running the new line as a
		/// command or starting its speech.
		/// </summary>
		public bool Next ()
		{
			if (!IterateNext ())
				return false;
			if (ExecuteCmd ())
				return true;
			if (ExecuteDlg ())
				return true;
			return false;
		}

		/// <summary>
		/// Cancels the current speech first so each line owns at most one. The first bound check
		/// stops convId from climbing past Length: with 3 lines, convId goes 2 → 3 and returns
		/// false, and later calls return false without incrementing.
		/// </summary>
		bool IterateNext ()
		{
			if (dialog.Coordinator != null) {
				dialog.Dispose ();
				dialog = default (DialogInstance);
			}
			if (convId >= Data.Instances.Length)
				return false;
			convId++;
			itemBeginTime = Time.time;
			if (convId >= Data.Instances.Length)
				return false;
			return true;
		}
		/// <summary>
		/// True only for an Internal line whose condition is unmet. "wait" never clears by itself,
		/// only through Next or a timeout. "delay 1.5" holds 1.5 seconds from itemBeginTime, parsed
		/// with invariant culture, and is ignored while Time.frameCount is 0. The tavern words hold
		/// until the tavern page is active or the first bar or upgrade purchase, and any "world…"
		/// text holds until the world page is active.
		/// </summary>
		bool ExecuteWait ()
		{
			if (convId < 0 || convId >= Data.Instances.Length)
				return false;
			var instance = Data.Instances [convId];
			if (instance.Character.Character == Coordinator.References.Internal) {
				if (instance.Text == "wait")
					return true;
				if (instance.Text.StartsWith ("delay ") && Time.frameCount > 0) {
					var s = instance.Text.Substring ("delay ".Length);
					if (Time.time - itemBeginTime < float.Parse (s, CultureInfo.InvariantCulture))
						return true;
				}
				if (instance.Text.StartsWith ("tavern")) {
					switch (instance.Text) {
					case "tavern":
						if (!Coordinator.Game.GameUI.TavernUI.IsActive) return true; break;
					case "tavernbuild":
						if (Coordinator.Game.Tavern.GetTotalBarPurchases () == 0) return true; break;
					case "tavernups":
						if (Coordinator.Game.Tavern.GetTotalUpgradePurchases () == 0) return true; break;
					}
				}
				if (instance.Text.StartsWith ("world")) {
					if (!Coordinator.Game.GameUI.WorldUI.IsActive) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Clears WaitingComponent before running the text so only a tap command in this line sets
		/// a new target; spoken lines return false so callers fall through to ExecuteDlg.
		/// </summary>
		bool ExecuteCmd ()
		{
			if (convId < 0 || convId >= Data.Instances.Length)
				return false;
			var instance = Data.Instances [convId];
			if (instance.Character.Character == Coordinator.References.Internal) {
				WaitingComponent = null;
				Coordinator.ExecuteCommand (instance.Text, this);
				return true;
			}
			return false;
		}
		/// <summary>
		/// A missing speaker logs an error and returns false, leaving no speech for the line.
		/// </summary>
		bool ExecuteDlg ()
		{
			if (convId < 0 || convId >= Data.Instances.Length)
				return false;
			var instance = Data.Instances [convId];
			if (instance.Character.Character == null) {
				Debug.LogError ("Unable to find character for " + instance.Text);
				return false;
			}

			// Template fallback order: conversation template, then the speaker's default, then the
			// first DialogManager template.
			var template = Data.Template;
			if (template == null)
				template = instance.Character.Character.DefaultTemplate;
			if (template == null)
				template = Coordinator.DialogManager.Templates [0];
			// The last BeginSpeech value is -1 for the non-skippable line, 0.5 for the first line
			// and 0 for the rest.
			dialog = new DialogInstance (Coordinator, Coordinator.DialogManager.BeginSpeech (instance.Character, template, instance.Text, NonSkippableId == convId ? -1f : convId == 0 ? 0.5f : 0f, true));
			return true;
		}

		/// <summary>
		/// False for null, so while (conv) over a null Begin result ends at once; also false once
		/// the tutorial section recorded in lastTutId is already passed.
		/// </summary>
		public static implicit operator bool (ConversationExecution c)
		{
			return c != null && !c.Coordinator.IsSkip() && c.IsWaiting (false);
		}

		/// <summary>
		/// Runs up to 10 remaining lines through ExecuteCmd without waiting, so trailing commands
		/// such as tapcancel still apply when a conversation is cut short. Spoken lines among them
		/// are never shown, because IterateNext cancels each speech.
		/// </summary>
		public void Dispose ()
		{
			for (var i = 0; i < 10; i++) {
				if (!IterateNext ())
					return;
				ExecuteCmd ();
			}
			if (dialog.Coordinator != null)
				dialog.Dispose ();
		}
	}
	/// <summary>
	/// A default DialogInstance has a null Coordinator, which ConversationExecution treats as "no
	/// speech"; Dispose cancels the wrapped speech.
	/// </summary>
	public struct DialogInstance : IDisposable
	{
		public readonly Coordinator Coordinator;
		public DialogManager.SpeechInstance Instance;

		public DialogInstance (Coordinator coordinator, DialogManager.SpeechInstance instance)
		{
			this.Coordinator = coordinator;
			this.Instance = instance;
		}

		public bool IsWaiting ()
		{
			return Instance.IsActive;
		}
		/// <summary>
		/// Active and younger than duration seconds.
		/// </summary>
		public bool IsWaiting (float duration)
		{
			return Instance.IsActive && Instance.TimeSinceActive < duration;
		}

		public void Dispose ()
		{
			Coordinator.DialogManager.CancelSpeech (Instance);
		}
	}
	/// <summary>
	/// Swaps a stage's camera and restores the previous one on Dispose, wrapping each swap in a
	/// WEarth.StageChangeHold for the stage's world.
	/// </summary>
	struct StageCamOverride : IDisposable
	{
		public readonly Stage Stage;
		public Camera OldCamera;

		public StageCamOverride (Stage stage, Camera newCamera)
		{
			this.Stage = stage;
			OldCamera = stage.Camera;
			using (var hold = new WEarth.StageChangeHold (stage.World as WEarth)) {
				stage.Camera = newCamera;
			}
		}

		public void Dispose ()
		{
			using (var hold = new WEarth.StageChangeHold (Stage.World as WEarth)) {
				Stage.Camera = OldCamera;
			}
		}
	}
	[Serializable]
	public struct ReferenceData
	{
		/// <summary>
		/// Speaker whose lines are treated as waits and commands rather than speech.
		/// </summary>
		public DCharacter Internal;
		public AudioSourceRandomizer Sound_TowerPopIn;
		public AudioSourceRandomizer Sound_CamZoom;

	}
	[Serializable]
	public struct TutorialData
	{
		[Serializable]
		public struct SpeechData
		{
			public Conversation Introduction;
			public Conversation OpenBox;
			public Conversation BuyTower0;
			public Conversation BuyTower1;
			public Conversation BuyTower2;
			public Conversation Merge;

			public Conversation PreTech;
			public Conversation OpenTech;
			public Conversation BuyDrop;
			public Conversation CloseTech;
			public Conversation TechCongrats;

			public Conversation OpenRank;
			public Conversation SpendXP;
			public Conversation CloseRank;

			public Conversation ToStage0;

			public Conversation TavernFinished;
			public Conversation TavernFinishedReturn;
		}

		public SpeechData Speech;




		/// <summary>
		/// Cameras TutCoordinator moves stage 0 through in order; Slots0 and Slots1 are hidden at
		/// the start and revealed after the second and third camera moves.
		/// </summary>
		public Camera S0Cam0;
		public Camera S0Cam1;
		public Camera S0Cam2;

		public ESlot[] Slots0;
		public ESlot[] Slots1;
	}

	/// <summary>
	/// Activates Objects in order and never deactivates them; goId counts those already active.
	/// </summary>
	struct GOActivator : IDisposable
	{
		public readonly Component[] Objects;
		int goId;

		public GOActivator (Component[] objects)
		{
			this.Objects = objects;
			this.goId = 0;
		}
		/// <summary>
		/// Clamps id to Length and returns true only if something new was activated: with 4
		/// objects, SetToId(2) activates 0 and 1, a repeated SetToId(2) returns false, and
		/// SetToId(9) activates 2 and 3.
		/// </summary>
		public bool SetToId (int id)
		{
			if (id > Objects.Length)
				id = Objects.Length;
			if (id <= goId)
				return false;
			while (goId < id) {
				Objects [goId].gameObject.SetActive (true);
				goId++;
			}
			return true;
		}
		/// <summary>
		/// Activating the rest ensures a reveal cut short still ends with every object shown.
		/// </summary>
		public void Dispose ()
		{
			SetToId (Objects.Length);
		}
	}
	/// <summary>
	/// Plays the pop-in sound once per call that reveals at least one more slot.
	/// </summary>
	struct SlotActivator : IDisposable
	{
		Coordinator coordinator;

		GOActivator activator;

		public SlotActivator (Coordinator _coordinator, Component[] objects)
		{
			coordinator = _coordinator;
			activator = new GOActivator (objects);
		}

		public Component[] Objects { get { return activator.Objects; } }

		public void SetToId (int id)
		{
			if (activator.SetToId (id))
				coordinator.References.Sound_TowerPopIn.PlayOrNull ();
		}

		public void Dispose ()
		{
			activator.Dispose ();
		}
	}
	/// <summary>
	/// Timer starting at construction; converts to true until Duration seconds pass. Dispose does
	/// nothing and lets it sit in using blocks.
	/// </summary>
	struct Waiter : IDisposable
	{
		public float StartTime;
		public float Duration;

		public Waiter (float duration)
		{
			this.StartTime = Time.time;
			this.Duration = duration;
		}
		/// <summary>
		/// Elapsed fraction, beyond 1 after the end; with Duration 0.5 and 0.25 s elapsed it is
		/// 0.5.
		/// </summary>
		public float TimeN {
			get { return (Time.time - StartTime) / Duration; }
		}

		public bool IsWaiting ()
		{
			return Time.time < StartTime + Duration;
		}

		public static implicit operator bool (Waiter w)
		{
			return w.IsWaiting ();
		}

		public void Reset ()
		{
			StartTime = Time.time;
		}

		public void Dispose ()
		{
		}
	}
	#endregion

	public Game Game;
	public Breadcrumbs Breadcrumbs;
	public DialogManager DialogManager;
	public ReferenceData References;
	public TutorialData Tutorial;
	/// <summary>
	/// One loop per prestige count; GetLoop yields null past the end.
	/// </summary>
	public CONV_Loop[] Loops;
	public int TutorialId {	get { return tutorialId; } }
	#region vars
	/// <summary>
	/// Highest tutorial checkpoint reached, saved by Serialize; lastTutId is the checkpoint last
	/// passed to IsSkip and is reused by IsSkip().
	/// </summary>
	short tutorialId;
	short lastTutId;

	/// <summary>
	/// The running TutCoordinator, stepped by Update until it finishes; tutState holds the
	/// StateFlag_ bits.
	/// </summary>
	IEnumerator tutorialEnum;
	uint tutState;

	public bool HasStateFlag (uint flag)
	{
		return (tutState & flag) != 0;
	}
	/// <summary>
	/// Returns true only when the flag was not already set; ClearStateFlag returns true only when
	/// it was set.
	/// </summary>
	public bool SetStateFlag (uint flag)
	{
		var f = HasStateFlag (flag);
		tutState |= flag;
		return !f;
	}
	public bool ClearStateFlag (uint flag)
	{
		var f = HasStateFlag (flag);
		tutState &= ~flag;
		return f;
	}



	/// <summary>
	/// A name's index in DynamicStateNames is its bit in dynamicState, and a name's index in
	/// DynamicCounters is its slot in dynamicCountStates.
	/// </summary>
	public string[] DynamicStateNames;
	int[] dynamicCountStates = new int[0];
	uint dynamicState;
	public string[] DynamicCounters;

	int GetStateId (string state, string[] states)
	{
		return Array.IndexOf (states, state);
	}

	public bool HasState (string state)
	{
		return HasState (GetStateId (state, DynamicStateNames));
	}
	public bool HasState (int stateId)
	{
		return (dynamicState & (1 << stateId)) != 0;
	}

	public bool SetState (string state, bool value)
	{
		return SetState (GetStateId (state, DynamicStateNames), value);
	}
	/// <summary>
	/// Returns whether the bit changed, so setting an already set bit returns false.
	/// </summary>
	public bool SetState (int stateId, bool value)
	{
		var prev = dynamicState;
		var flag = (uint)(1 << stateId);
		if (value)
			dynamicState |= flag;
		else
			dynamicState &= ~flag;
		return prev != dynamicState;
	}
	public int GetCounter (int stateId)
	{
		return dynamicCountStates [stateId];
	}

	public int GetCounter (string state)
	{
		return GetCounter (GetStateId (state, DynamicCounters));
	}

	/// <summary>
	/// Returns false when the counter already holds value.
	/// </summary>
	public bool SetCounter (string state, int value)
	{
		var id = GetStateId (state, DynamicCounters);
		var prev = GetCounter (id);
		if (prev == value)
			return false;
		dynamicCountStates [id] = value;
		return true;
	}

	/// <summary>
	/// waitingForDlg is set when Update passes new triggers. triggeredConv is the Update-driven
	/// conversation, and triggeredBusy is the busy token held for it; it is recreated only when its
	/// IsValid is false.
	/// </summary>
	bool waitingForDlg;
	ConversationExecution triggeredConv;
	Scene.Busy triggeredBusy = new Scene.Busy (-1);

	#endregion

	#region code

	public void Awake ()
	{
		// Counter storage matches DynamicCounters; Serialize may later replace the array.
		dynamicCountStates = new int[DynamicCounters.Length];
	}

	/// <summary>
	/// Indexed by prestige count: with 2 loops, PrestigeCount 2 returns null, which turns off
	/// triggers and the Notify conversations.
	/// </summary>
	CONV_Loop GetLoop ()
	{
		var pid = Game.Stats.PrestigeCount;
		return pid < Loops.Length ? Loops [pid] : null;
	}

	public void Update ()
	{
		if (tutorialEnum != null) {
			if (!tutorialEnum.MoveNext ())
				tutorialEnum = null;
		}
		CONV_Loop loop = GetLoop ();
		if (loop != null) {
			var stats = Game.ComputeLevelStats ();
			var c = GetCounter ("ConvTriggers");
			var prevCount = c;
			// A trigger passes when floor(RequiredTower) ≤ MaxLevel and RequiredTower ≤ LevelF.
			// Triggers [1, 2.5, 4] with MaxLevel 2 and LevelF 2.7 stop at index 2, so c becomes 2.
			for (; c < loop.Triggers.Length; c++) {
				var t = loop.Triggers [c];
				if (Mathf.FloorToInt (t.RequiredTower) > stats.MaxLevel)
					break;
				if (t.RequiredTower > stats.LevelF)
					break;
			}
			// When the counter moves, any running trigger conversation is dropped and a busy token
			// is requested. The new count is saved, so passed triggers do not fire again after a
			// load.
			if (prevCount != c) {
				waitingForDlg = true;
				if (triggeredConv != null) { triggeredConv.Dispose (); triggeredConv = null; }
				if (!triggeredBusy.IsValid) triggeredBusy = new Scene.Busy (Scene.BusyId_Conversation);
				SetCounter ("ConvTriggers", c);
			}
			// Only the last passed trigger, c - 1, plays, and only once the busy token is active;
			// with several passed in one frame the earlier ones are not played.
			if (triggeredConv == null && waitingForDlg && triggeredBusy.IsValid && triggeredBusy.IsActive)
				BeginMainThreadConversation (loop.Triggers [c - 1].Conversation);
			// A waited-for UIPage that turns active advances the line; when the conversation stops
			// waiting, its busy token and execution are released together.
			if (triggeredConv != null) {
				if (triggeredConv.WaitingComponent != null) {
					var uiPage = triggeredConv.WaitingComponent as UIPage;
					if (uiPage != null && uiPage.IsActive)
						triggeredConv.Next ();
				}
				if (!triggeredConv.IsWaiting ()) {
					triggeredBusy.Dispose ();
					triggeredConv.Dispose ();
					triggeredBusy = new Scene.Busy (-1);
					triggeredConv = null;
				}
			}
		}
	}
	/// <summary>
	/// Replaces the Update-driven conversation; a null conversation only releases the busy token.
	/// </summary>
	void BeginMainThreadConversation (Conversation conversation, bool cancelable = true)
	{
		if (triggeredConv != null) {
			triggeredConv.Dispose ();
			triggeredConv = null;
		}
		if (conversation != null) {
			triggeredConv = new ConversationExecution (this, conversation, cancelable);
			if (!triggeredBusy.IsValid) triggeredBusy = new Scene.Busy (Scene.BusyId_Conversation);
		} else {
			if (triggeredBusy.IsValid) triggeredBusy.Dispose ();
		}
	}
	/// <summary>
	/// Drains an already running tutorial up to 100 steps with tutorialId at short.MaxValue, so
	/// every IsSkip check passes and its remaining setup runs without waiting. It then restores the
	/// id. A load keeps the saved id so finished sections are skipped; otherwise it restarts at 0.
	/// </summary>
	public void StartTutorial (bool isLoad)
	{
		if (tutorialEnum != null) {
			var preserve = tutorialId;
			tutorialId = short.MaxValue;
			for (int i = 0; i < 100; i++) {
				if (!tutorialEnum.MoveNext ())
					break;
			}
			tutorialId = preserve;
		}

		if (!isLoad)
			tutorialId = 0;
		Breadcrumbs.Hand_Stop ();
		DialogManager.CancelSpeech (true);
		Debug.Log ("Starting tutorial at " + tutorialId);
		tutorialEnum = TutCoordinator ();
	}

	/// <summary>
	/// Records tutId as the current checkpoint, raises tutorialId to it, and reports whether
	/// tutorialId is already beyond endTutId. With a loaded tutorialId of 20, IsSkip(14) is true.
	/// IsSkip(25) raises the id to 25 and returns false, and IsSkip(0, 100) leaves 50 at 50 and
	/// returns false.
	/// </summary>
	bool IsSkip (short tutId = -1, short endTutId = -1)
	{
		if (tutId == -1) {
			tutId = lastTutId;
		} else {
			lastTutId = tutId;
		}
		if (endTutId == -1)
			endTutId = tutId;
		if (tutId > tutorialId) {
			tutorialId = tutId;
		}
		return tutorialId > endTutId;
	}

	public bool HasPassed (int tutId)
	{
		return tutorialId >= tutId;
	}

	#endregion

	#region cmd

	/// <summary>
	/// Coroutine where each yield is one frame. Sections are guarded by IsSkip checkpoints that
	/// raise tutorialId as they start, so a saved id resumes at the right section. Anything reached
	/// in the first step, where IsNotLoad is false, runs without camera animation or reveal delays.
	/// </summary>
	IEnumerator TutCoordinator ()
	{
		var world = Game.Earth;
		var camManager = Scene.Instance.CameraManager;
		var startFrame = Time.frameCount;


		// The whole tutorial runs only on the first prestige and while the saved checkpoint is at
		// most 100.
		if (!IsSkip (0, 100) && Game.Stats.PrestigeCount==0) {
			var stage0 = world.Stages [0] as SSlotted;


			var gameUI = Game.GameUI;
			var worldUI = gameUI.WorldUI;
			worldUI.TAB_Shop.SetEnabled (false);
			worldUI.TAB_Upgrades.SetEnabled (false);
			worldUI.TAB_Stats.SetEnabled (false);
			worldUI.TAB_Offers.SetEnabled (false);
			SetActiveAll (Tutorial.Slots0, false);
			SetActiveAll (Tutorial.Slots1, false);
			TransitionToCamera (stage0, Tutorial.S0Cam0, IsNotLoad (startFrame));

			// Checkpoint 1 ensures stage 0 has a box, created between BeginLoading(true) and
			// BeginLoading(false).
			if (!IsSkip (1) && stage0.Boxes.Count == 0) {
				Game.BeginLoading (true);
				var slot = stage0.GetSlotRandomAvailable (0);
				stage0.BoxSpawner.CreateBox (slot);
				Game.BeginLoading (false);

			}
			// Checkpoint 5 covers the introduction, opening the box, buying two towers and the
			// first merge; it is skipped once a level-1 tower exists.
			if (!IsSkip (5) && Game.Stats.MaxTowerLevel < 1) {

				if (stage0.Towers.Count < 1) {
					// Passing false to Begin marks the conversation's last spoken line
					// non-skippable.
					using (Busy_Conv ())
						using (var conv = Begin (Tutorial.Speech.Introduction, false))
							while (conv && stage0.Towers.Count == 0)
								yield return null;

					// A Busy_Conv token is acquired and its IsActive awaited before each
					// conversation; this pattern repeats below.
					using (var busy = Busy_Conv ()) {
						while (!IsSkip () && !busy.IsActive)
							yield return null;
						using (var conv = Begin (Tutorial.Speech.OpenBox))
							while (conv)
								yield return null;
					}
					using (var waiter = new Waiter (1.5f))
						while (waiter)
							yield return null;
				}

				worldUI.TAB_Shop.SetEnabled (true);
				if (stage0.Towers.Count < 2) using (var busy = Busy_Conv ()) {
						while (!IsSkip () && !busy.IsActive)
							yield return null;
						using (var conv = Begin (Tutorial.Speech.BuyTower0, false))
							while (conv && !worldUI.TAB_Shop.IsActive)
								yield return null;
					}

				// Repeats the shop prompts until two towers exist, so reopening the shop replays
				// BuyTower1.
				while (stage0.Towers.Count < 2) {

					while (!worldUI.TAB_Shop.IsActive)
						yield return null;

					using (var waiter = new Waiter (0.5f))
						while (waiter)
							yield return null;


					using (var busy = Busy_Conv ()) {
						while (!IsSkip () && !busy.IsActive)
							yield return null;
						using (var conv = Begin (Tutorial.Speech.BuyTower1, false))
							while (conv && worldUI.TAB_Shop.IsActive && stage0.Towers.Count < 2)
								yield return null;
						using (var waiter = new Waiter (0.5f))
							while (waiter)
								yield return null;
					}

					if (stage0.Towers.Count >= 2) using (var busy = Busy_Conv ()) {
							while (!IsSkip () && !busy.IsActive)
								yield return null;
							using (var conv = Begin (Tutorial.Speech.BuyTower2, false))
								while (conv && worldUI.TAB_Shop.IsActive)
									yield return null;
							using (var waiter = new Waiter (0.5f))
								while (waiter)
									yield return null;
						}
				}

				using (var busy = Busy_Conv ()) {
					while (!IsSkip () && !busy.IsActive)
						yield return null;
					using (var conv = Begin (Tutorial.Speech.Merge, false))
						while (conv && Game.Stats.MaxTowerLevel < 1)
							yield return null;
					using (var waiter = new Waiter (0.5f))
						while (waiter)
							yield return null;
				}
				using (var busy = Busy_Conv ()) {
					while (!IsSkip () && !busy.IsActive)
						yield return null;
				}
				using (var waiter = new Waiter (1.5f)) while (waiter) yield return null;

			}
			Game.GameUI.WorldUI.TAB_Shop.SetEnabled (true);

			// Checkpoints 14 and 15 teach the box drop upgrade while Technology BoxInterval is 0;
			// the loop repeats until it changes.
			if (!IsSkip (14) && Game.Technology.State.BoxInterval == 0) {
				using (var conv = Begin (Tutorial.Speech.PreTech))
					while (conv && !Game.GameUI.WorldUI.TAB_Upgrades.IsActive)
						yield return null;
			}
			Game.GameUI.WorldUI.TAB_Upgrades.SetEnabled (true);
			while (!IsSkip (15) && Game.Technology.State.BoxInterval == 0) {
				using (var conv = Begin (Tutorial.Speech.OpenTech)) 
					while (conv && !Game.GameUI.WorldUI.TAB_Upgrades.IsActive)
						yield return null;
				using (var waiter = new Waiter (0.5f)) while (waiter) yield return null; ;
				using (var conv = Begin (Tutorial.Speech.BuyDrop, false)) {
					while (conv && Game.GameUI.WorldUI.TAB_Upgrades.IsActive && Game.Technology.State.BoxInterval == 0)
						yield return null;
				}
				using (var waiter = new Waiter (1.3f)) while (waiter) yield return null;

				if (Game.GameUI.WorldUI.TAB_Upgrades.IsActive) using (var conv = Begin (Tutorial.Speech.CloseTech)) {
						while (conv && Game.GameUI.WorldUI.TAB_Upgrades.IsActive)
							yield return null;
					}
				
					
			}

			// For tower ids 0 and 1 with at least two towers, it waits up to 5 seconds for
			// progress, then shows a drag hand over those towers until the count changes or a
			// level-2 tower exists.
			while (!IsSkip () && Game.Stats.MaxTowerLevel < 2) {
				var tid = 0;
				while (tid < 2) {
					var tc = stage0.GetTowerCountByTId (tid);
					if (tc >= 2) {
						using (var waiter = new Waiter (5f))
							while (waiter && Game.Stats.MaxTowerLevel < 2 && tc == stage0.GetTowerCountByTId (tid))
								yield return null;
						var tmpTowers = new List<ETower> ();
						Game.World.Stage.GetTowersByTId (tid, tmpTowers);
						if (tmpTowers.Count >= 2)
							Hand_DoDragAnim (tmpTowers.ToArray ());
						while (Game.Stats.MaxTowerLevel < 2 && tc == stage0.GetTowerCountByTId (tid))
							yield return null;
						Hand_Stop ();
					}
					tid++;
				}
				yield return null;
			}
			// Checkpoint 20 waits for a level-2 tower and for camera overlays to clear before the
			// second camera move.
			if (!IsSkip (20)) {
				while (!IsSkip () && Game.Stats.MaxTowerLevel < 2)
					yield return null;
				while (!IsSkip () && camManager.HasOverlays)
					yield return null;
				if (!IsSkip () && IsNotLoad (startFrame))
					using (var waiter = new Waiter (0.5f))
						while (!IsSkip () && waiter)
							yield return null;
			}
			TransitionToCamera (stage0, Tutorial.S0Cam1, IsNotLoad (startFrame));
			if (!IsSkip (25) && IsNotLoad (startFrame))
				using (var waiter = new Waiter (0.5f))
					while (!IsSkip () && waiter)
						yield return null;


			// Reveals Slots0 over 0.5 s: with 6 slots at TimeN 0.4, ceil(2.4) shows 3. On the
			// first step the loop body never runs, and Dispose shows them all at once.
			using (var activator = new SlotActivator (this, Tutorial.Slots0))
				using (var waiter = new Waiter (0.5f))
					while (!IsSkip () && IsNotLoad (startFrame) && waiter) {
						activator.SetToId (Mathf.CeilToInt (waiter.TimeN * activator.Objects.Length));
						yield return null;
					}


			// Rank section, checkpoint 30, runs only while rank LevelF is below 2.
			if (!IsSkip (TutorialTQId) && Game.Rank.LevelF < 2) {

				while (!IsSkip () && Game.Rank.LevelF < 1)
					yield return null;
				while (!IsSkip () && camManager.HasOverlays)
					yield return null;
				if (!IsSkip () && IsNotLoad (startFrame))
					using (var waiter = new Waiter (1f))
						while (!IsSkip () && waiter)
							yield return null;

				if (Game.Rank.GetUnspentBonusCount () > 0) {

					// IsWaiting(10f) lets each OpenRank speech be forced on after 10 seconds.
					using (var conv = Begin (Tutorial.Speech.OpenRank))
						while (!IsSkip () && conv.IsWaiting (10f) && !Game.GameUI.WorldUI.TAB_Rank.IsActive)
							yield return null;
					if (Game.GameUI.WorldUI.TAB_Rank.IsActive) {
						using (var conv = Begin (Tutorial.Speech.SpendXP))
							while (!IsSkip () && conv && Game.GameUI.WorldUI.TAB_Rank.IsActive && Game.Rank.GetUnspentBonusCount () > 0)
								yield return null;
						while (!IsSkip () && Game.GameUI.WorldUI.TAB_Rank.IsActive && Game.Rank.GetUnspentBonusCount () > 0)
							yield return null;
						using (var busy = Busy_Conv ())
							while (!IsSkip () && !busy.IsActive)
								yield return null;
						using (var conv = Begin (Tutorial.Speech.CloseRank))
							while (!IsSkip () && conv && Game.GameUI.WorldUI.TAB_Rank.IsActive)
								yield return null;
					}
				}
			}

			// Checkpoint 35 holds until Game.Rank.TimeSinceLevel(1) reaches 1.5.
			while (!IsSkip (35) && Game.Rank.TimeSinceLevel (1) < 1.5f)
				yield return null;
			
			using (var busy = Busy_Conv ())
				while (!IsSkip () && !busy.IsActive)
					yield return null;
			
			if (!IsSkip () && IsNotLoad (startFrame)) using (var waiter = new Waiter (1f))
					while (!IsSkip () && waiter)
						yield return null;
			
			TransitionToCamera (stage0, Tutorial.S0Cam2, IsNotLoad (startFrame));
			if (!IsSkip (40) && IsNotLoad (startFrame))
				using (var waiter = new Waiter (0.5f))
					while (!IsSkip () && waiter)
						yield return null;
			using (var activator = new SlotActivator (this, Tutorial.Slots1))
				using (var waiter = new Waiter (0.5f))
					while (!IsSkip () && IsNotLoad (startFrame) && waiter) {
						activator.SetToId (Mathf.CeilToInt (waiter.TimeN * activator.Objects.Length));
						yield return null;
					}



			// Checkpoint 50 waits until GetMaxStage is at least 1 and the player leaves stage 0.
			// ToStage0 then plays behind a pre-conversation busy token while StageId stays above
			// 0.
			if (!IsSkip (50)) {
				while (!IsSkip () && Game.GetMaxStage () < 1)
					yield return null;
				while (!IsSkip () && world.StageId <= 0)
					yield return null;
				using (var waiter = new Waiter (0.5f))
					while (!IsSkip () && waiter)
						yield return null;
				using (var busy = Busy_PreConv ()) {
					while (!IsSkip () && !busy.IsActive)
						yield return null;
				}

			
				using (var conv = Begin (Tutorial.Speech.ToStage0))
					while (!IsSkip () && conv && world.StageId > 0)
						yield return null;


			}

			Game.GameUI.WorldUI.TAB_Shop.SetEnabled (true);
			Game.GameUI.WorldUI.TAB_Upgrades.SetEnabled (true);
			Game.GameUI.WorldUI.TAB_Stats.SetEnabled (true);
			Game.GameUI.WorldUI.TAB_Offers.SetEnabled (true);


		}
		// Also runs when the body was skipped, so every run of TutCoordinator ends with tutorialId
		// at 200 or more.
		IsSkip (TutorialFinishId);
	}
	public Scene.Busy Busy_PreConv ()
	{
		return new Scene.Busy (Scene.BusyId_PreConversation);
	}
	public Scene.Busy Busy_Conv ()
	{
		return new Scene.Busy (Scene.BusyId_Conversation);
	}

	/// <summary>
	/// False only during the frame the coroutine started in.
	/// </summary>
	bool IsNotLoad (int startFrame)
	{
		return Time.frameCount != startFrame;
	}
	/// <summary>
	/// When the stage camera is in the camera manager's summation, it is replaced at the same index
	/// over 0.5 s, or at once without animation; stage.Camera is assigned either way.
	/// </summary>
	void TransitionToCamera (Stage stage, Camera camera, bool animate = true)
	{
		if (animate) References.Sound_CamZoom.PlayOrNull ();

		var camManager = Scene.Instance.CameraManager;

		var i = camManager.Summation.GetIndex (stage.Camera);
		if (i >= 0) {
			var t = animate ? 0.5f : 0f;
			camManager.Summation.Remove (stage.Camera, t);
			camManager.Summation.Add (camera, 0f, t, i);
		}

		stage.Camera = camera;
	}
	void SetActiveAll (MonoBehaviour[] objects, bool active)
	{
		for (var i = 0; i < objects.Length; i++)
			objects [i].gameObject.SetActive (active);
	}
	/// <summary>
	/// Each known prefix is consumed from cmd in the fixed order below, and each later check sees
	/// only the remaining text; text matching no prefix does nothing.
	/// </summary>
	public void ExecuteCommand (string cmd, ConversationExecution execution = null)
	{
		var tap = Consume (ref cmd, "tapentity ");
		var drag = Consume (ref cmd, "dragentity ");
		if (tap || drag) {
			Component[] components = null;
			var tname = TakeWord (ref cmd);
			switch (tname) {
			case "EBox": 
				components = Game.World.Stage.Boxes.ToArray (); break;
			case "ETower": 
				var tid = (int)TakeFloat (ref cmd, -1);
				List<ETower> towers = new List<ETower> ();
				Game.World.Stage.GetTowersByTId (tid, towers);
				components = towers.ToArray ();
				break;
			}

			if (components != null) {
				if (tap) {
					Hand_DoPressAnim (components);
				} else {
					Hand_DoDragAnim (components);
				}
			}
		}

		// UIPage targets get breadcrumbs and other components get a press hand; both become
		// WaitingComponent so reaching them advances the conversation.
		if (Consume (ref cmd, "tapui ")) {
			var tname = TakeWord (ref cmd);
			Component component = null;
			switch (tname) {
			case "Shop": 
				component = Game.GameUI.WorldUI.TAB_Shop; break;
			case "ShopClose":
				component = Game.GameUI.WorldUI.TAB_Shop.CloseButton;
				break;
			case "Tech": 
				component = Game.GameUI.WorldUI.TAB_Upgrades; break;
			case "TechClose":
				component = Game.GameUI.WorldUI.TAB_Upgrades.CloseButton;
				break;
			case "RankBtn":
				component = Game.GameUI.WorldUI.LevelUp.Glow; break;
			case "StagePrev":
				component = Game.GameUI.WorldUI.BTN_StagePrev; break;
			case "StageNext":
				component = Game.GameUI.WorldUI.BTN_StageNext; break;
			case "NavTavern": component = Game.GameUI.TavernUI; break;
			case "TavernBuild": component = Game.TavernUI.TAB_Build; break;
			case "TavernUpgrades": component = Game.TavernUI.TAB_Upgrades; break;
			case "NavWorld":
				component = Game.GameUI.WorldUI; break;
			}
			if (component != null) {
				var page = component as UIPage;
				if (page != null) {
					Breadcrumbs.SetTargets (component);
					execution.WaitingComponent = component;
				} else {
					execution.WaitingComponent = component;
					Hand_DoPressAnim (component);
				}
			}
		}
		if (Consume (ref cmd, "tapshop ")) {
			// The next word is parsed as an int shop index; the hand points at the item's cost
			// text when it has one.
			var index = int.Parse (TakeWord (ref cmd));
			var item = Game.GameUI.WorldUI.TAB_Shop.GetItem (index);
			execution.WaitingComponent = item;
			if (item != null)
				Hand_DoPressAnim (item.TXT_Cost != null ? item.TXT_Cost : item as Component);
		}
		if (Consume (ref cmd, "taptech ")) {
			// All remaining text is taken as the tech item name.
			var tech = Game.Technology.GetItem (cmd);
			var item = Game.GameUI.WorldUI.TAB_Upgrades.GetItem (tech);
			execution.WaitingComponent = item;
			if (item != null)
				Hand_DoPressAnim (item.TXT_Cost != null ? item.TXT_Cost : item as Component);
		}
		if (Consume (ref cmd, "taptavern ")) {
			// The index is parsed as a float, truncated, and defaults to 0 when absent.
			var index = (int)TakeFloat (ref cmd, 0f);
			var item = Game.GameUI.TavernUI.barItems [index];
			execution.WaitingComponent = item;
			if (item != null)
				Hand_DoPressAnim (item.BuyButton != null ? item.BuyButton : item as Component);
		}
		if (Consume (ref cmd, "taptavup ")) {
			var item = Game.GameUI.TavernUI.GetItem (cmd);
			execution.WaitingComponent = item;
			if (item != null)
				Hand_DoPressAnim (item.BuyButton != null ? item.BuyButton : item as Component);
		}
		if (Consume (ref cmd, "tapcancel"))
			Hand_Stop ();
		if (Consume (ref cmd, "noskip")) {
			if (execution != null)
				execution.MakeNonSkippable ();
		}
		// Spawns a box on stage 0 only when no unopened box remains.
		if (Consume (ref cmd, "requireBox")) {
			var s0 = Game.Earth.Stages [0] as SSlotted;
			if (s0.UnopenedBoxCount == 0)
				s0.BoxSpawner.CreateBox (s0.GetSlotRandomAvailable (0));
		}

		// "screenshake 0.05 0.3" gives intensity 0.05 and duration 0.3, and bare "screenshake"
		// uses 0.02 and 0.2; the true argument drops whitespace after the keyword.
		if (Consume (ref cmd, "screenshake", true)) {
			var intensity = TakeFloat (ref cmd, 0.02f);
			var duration = TakeFloat (ref cmd, 0.2f);
			Scene.Instance.CameraManager.Shake (intensity, duration);
		}
		// "on" locks world navigation, and any other word unlocks it.
		if (Consume (ref cmd, "lockworldnav ")) {
			switch (TakeWord (ref cmd)) {
			case "on":
				Game.LockWorldNavigation (true);
				break;
			default:
				Game.LockWorldNavigation (false);
				break;
			}
		}
		if (Consume (ref cmd, "endgamedlg")) {
			// Confirming the dialog calls Scene.TryMinimise, and declining does nothing.
			Game.ShowConfirm ("Something more?", "Ascend to a higher plane of consciousness!", (result)=>{
				if (!result) return;
				Scene.TryMinimise ();
			}, null, null);
		}
		if (Consume (ref cmd, "endgamereturndlg")) {
			Game.DialogBoxes.DLG_GameEnd.Show ();
		}
	}




	void Hand_DoDragAnim (params Component[] components)
	{
		Breadcrumbs.Hand_DoDragAnim (components);
	}
	void Hand_DoPressAnim (params Component[] components)
	{
		Breadcrumbs.Hand_DoPressAnim (components);
	}
	void Hand_Stop ()
	{
		Breadcrumbs.Hand_Stop ();
	}

	/// <summary>
	/// On a match, removes the prefix (and following whitespace when skipWhite) and returns true;
	/// otherwise str is left unchanged.
	/// </summary>
	bool Consume (ref string str, string prefix, bool skipWhite = false)
	{
		if (!str.StartsWith (prefix))
			return false;
		var i = prefix.Length;
		while (skipWhite && i < str.Length && char.IsWhiteSpace (str, i)) {
			i++;
		}
		str = str.Substring (i);
		return true;
	}

	/// <summary>
	/// Returns text up to the first space, or all of it, and removes it; the separating space is
	/// removed only when skipWhite is set.
	/// </summary>
	string TakeWord (ref string str, bool skipWhite = false)
	{
		var i = str.IndexOf (' ');
		if (i == -1)
			i = str.Length;
		var s = str.Substring (0, i);
		while (skipWhite && i < str.Length && char.IsWhiteSpace (str, i)) {
			i++;
		}
		str = str.Substring (i);
		return s;


	}

	/// <summary>
	/// Returns def when no word remains; a word is parsed with invariant culture, so "0.5" reads
	/// the same in every locale.
	/// </summary>
	float TakeFloat (ref string str, float def)
	{
		var s = TakeWord (ref str, true);
		return string.IsNullOrEmpty (s) ? def : float.Parse (s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Stops any Update-driven conversation first, so a conversation started here is not competing
	/// with it. The caller drives and disposes the returned execution, and a null conversation
	/// returns null.
	/// </summary>
	public ConversationExecution Begin (Conversation conversation, bool cancelable = true)
	{
		if (conversation == null)
			return null;
		BeginMainThreadConversation (null);
		return new ConversationExecution (this, conversation, cancelable);
	}
	/// <summary>
	/// Both return null when no loop exists for the prestige count or the loop's conversation is
	/// null.
	/// </summary>
	public ConversationExecution NotifyPrestigeBegin ()
	{
		var loop = GetLoop ();
		return loop == null ? null : Begin (loop.PrestigeBegin);
	}
	public ConversationExecution NotifyPrestigeEnd ()
	{
		var loop = GetLoop ();
		return loop == null ? null : Begin (loop.PrestigeEnd);
	}
	public bool NotifyGameBegin ()
	{
		var loop = GetLoop ();
		if (loop == null || loop.GameStart == null)
			return false;
		BeginMainThreadConversation (loop.GameStart);
		return true;
	}
	/// <summary>
	/// Plays the loop's TavernVisit conversation only while StateFlag_TavernVisit is clear, then
	/// sets the flag.
	/// </summary>
	public bool NotifyTavernVisit ()
	{
		
		if (HasStateFlag (StateFlag_TavernVisit))
			return false;
		var loop = GetLoop ();
		if (loop == null || loop.TavernVisit == null)
			return false;
		BeginMainThreadConversation (loop.TavernVisit);
		SetStateFlag (Coordinator.StateFlag_TavernVisit);
		return true;
	}
	/// <summary>
	/// The set flag makes the next NotifyResume play TavernFinishedReturn once.
	/// </summary>
	public void NotifyTavernComplete ()
	{
		SetStateFlag (Coordinator.StateFlag_TavernCompleteDlg);
		BeginMainThreadConversation (Tutorial.Speech.TavernFinished);
	}
	public void NotifyResume ()
	{
		if (HasStateFlag (StateFlag_TavernCompleteDlg)) {
			BeginMainThreadConversation (Tutorial.Speech.TavernFinishedReturn);
			ClearStateFlag (StateFlag_TavernCompleteDlg);
		}
	}
	public void NotifyButtonPressed (Component component)
	{
		if (triggeredConv == null)
			return;
		// The waited-for target goes through Breadcrumbs.TranslateTarget before it is compared, so
		// a press on its translated component counts.
		var comp = Breadcrumbs.TranslateTarget (triggeredConv.WaitingComponent);
		if (comp == component)
			triggeredConv.Next ();
	}
	public void NotifyPrestige ()
	{
		tutState &= ~StateClear_Prestige;
	}

	/// <summary>
	/// Handles tutorialId, the counter array, dynamicState and tutState in this order. Without a
	/// coordinator, a short 0, _intArr and two uint zeros go in their place, so both paths use the
	/// same field sequence.
	/// </summary>
	public static void Serialize (Serializer serializer, Coordinator coordinator)
	{
		if (coordinator != null)
			serializer.Serialize (ref coordinator.tutorialId);
		else
			serializer.SerializeInline ((short)0);

		if (coordinator != null)
			serializer.Serialize (ref coordinator.dynamicCountStates);
		else
			serializer.Serialize (ref _intArr);
		if (coordinator != null)
			serializer.Serialize (ref coordinator.dynamicState);
		else
			serializer.SerializeInline ((uint)0);

		if (coordinator != null)
			serializer.Serialize (ref coordinator.tutState);
		else
			serializer.SerializeInline ((uint)0);
	}



	/// <summary>
	/// Array handed to the serializer for the counters when no coordinator exists.
	/// </summary>
	static int[] _intArr;

	#endregion
}
