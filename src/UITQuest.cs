/*
 * Plays back a precomputed quest outcome as a timed animation. BeginQuest records the start time
 * and fetches a Quest.RunOutcome. Each Update schedules the next round with ComputeRun once the
 * current round's interactions have all played, then moves the character through them by comparing
 * time since begin with each interaction's precomputed times. Rewards are delivered on chest
 * arrival and at the end of each attack, and their totals feed UITQuestResult, which is shown
 * after the final round ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UITQuest : UITab
{
	[Serializable]
	public struct EntityData
	{
		public enum EntityTypes
		{
			None,
			Player,
			Enemy,
			Chest,
		}

		public EntityTypes Type;
		public RectTransform Pivot;
		/// <summary>
		/// Captured from the scene layout by Initialise, so later positions are relative to where
		/// the pivot was placed.
		/// </summary>
		[NonSerialized]
		public Vector2 InitialAnchor;
		public Vector2 OffsetAnchor;
		public float StopDuration;

		/// <summary>
		/// Where the character stands when visiting this entity; walks are interpolated between
		/// consecutive entities' SitAnchors.
		/// </summary>
		public Vector2 SitAnchor { get { return InitialAnchor + OffsetAnchor; } }

		/// <summary>
		/// EntityData is a struct, so this must be called on the stored field or array element, as
		/// Awake does; on a copy the stored InitialAnchor stays unset.
		/// </summary>
		public void Initialise()
		{
			InitialAnchor = Pivot.anchoredPosition;
		}

		public void SetActive(bool active)
		{
			Pivot.gameObject.SetActive(active);
		}
	}
	class RunData
	{
		public struct InteractInstance
		{
			public enum Actions
			{
				None,
				Attack,
				Die,
				ChestOpen,
			}

			public Actions Action;
			public int EntityId;
			public float BeginTime;
			public float WalkDuration;
			public float StayDuration;

			/// <summary>
			/// BeginTime comes before the walk, so begin 2, walk 1.5 and stay 0.5 give 4, which
			/// ComputeRun uses as the next interaction's BeginTime.
			/// </summary>
			public float EndTime { get { return BeginTime + WalkDuration + StayDuration; } }
		}

		public int RoundId;
		public List<InteractInstance> Interactions = new List<InteractInstance>();

		public float EndTime { get { return Interactions.Count == 0 ? 0f : Interactions[Interactions.Count - 1].EndTime; } }

		public InteractInstance GetInteractionForEntity(int entityId)
		{
			for (var i = 0; i < Interactions.Count; i++)
				if (Interactions[i].EntityId == entityId)
					return Interactions[i];
			// A missing entity gets a default instance whose Action is None, so Update leaves that
			// entity at its initial anchor.
			return default(InteractInstance);
		}
	}

	public Quest.RunOutcome Run;
	public RectTransform Pivot;
	public EntityData Character;
	public EntityData[] Entities;
	public UITQuestResult ResultsUI;
	public Button BTN_BeginQuest;

	RunData currentRun;
	int runProgress;
	/// <summary>
	/// Stage of the interaction at runProgress: 0 walking, 1 staying, 2 finished and ready to
	/// advance.
	/// </summary>
	int runEntityStage;

	const float WalkSpeed = 200f;
	[NonSerialized]
	float beginTime = -1f;

	public float TimeSinceBegin { get { return Time.time - beginTime; } }

	public float TotalScraps { get; internal set; }
	public float TotalGems { get; internal set; }


	public new void Awake()
	{
		base.Awake();

		Character.Initialise();
		for (var i = 0; i < Entities.Length; i++)
			Entities[i].Initialise();
	}

	/// <summary>
	/// Schedules active entities in array order from the given time; enemyIndex counts only
	/// enemies, and that count is what is passed to Run.IsPassed.
	/// </summary>
	RunData ComputeRun(int roundId, float time)
	{
		var run = new RunData();
		run.RoundId = roundId;

		// The default struct has a null Pivot, so the first active entity gets no walk time.
		var prevEntity = default(EntityData);
		var enemyIndex = 0;

		for (int i = 0; i < Entities.Length; ++i)
		{
			var entity = Entities[i];
			if (!entity.Pivot.gameObject.activeSelf)
				continue;

			var interact = new RunData.InteractInstance();
			interact.EntityId = i;
			interact.BeginTime = time;
			interact.StayDuration = entity.StopDuration;

			if (prevEntity.Pivot != null)
			{
				var dist = Vector2.Distance(prevEntity.SitAnchor, entity.SitAnchor);
				// Distance over WalkSpeed in pixels per second: anchors 300 apart take 1.5
				// seconds.
				interact.WalkDuration = dist / WalkSpeed;
				time += interact.WalkDuration;
			}

			switch (entity.Type)
			{
				case EntityData.EntityTypes.Enemy:
					var isPassed = Run.IsPassed(roundId, enemyIndex);
					interact.Action = isPassed ? RunData.InteractInstance.Actions.Die : RunData.InteractInstance.Actions.Attack;
					enemyIndex++;
					break;
				case EntityData.EntityTypes.Chest:
					interact.Action = RunData.InteractInstance.Actions.ChestOpen;
					break;
			}


			run.Interactions.Add(interact);
			time += entity.StopDuration;
			prevEntity = entity;

			// A Die ends this round's schedule, so the entities after it get no interaction.
			if (interact.Action == RunData.InteractInstance.Actions.Die)
				break;
		}

		return run;
	}

	public new void Update()
	{
		base.Update();

		var game = Singleton<Game>.Instance;

		var timeSinceBegin = beginTime < 0 ? -1 : Time.time - beginTime;
		var timeSinceEnd = 0f;
		// Only the final round can make timeSinceEnd positive, and only after its last interaction
		// has ended.
		if (currentRun != null && Run.EndRound == currentRun.RoundId)
			timeSinceEnd = Mathf.Max(timeSinceBegin - currentRun.EndTime, 0f);

		var activeT = 0f;
		if (beginTime >= 0f)
		{
			// Slides the panel in over 1.2 seconds, then back out between 0.3 and 1.5 seconds
			// after the final round ends.
			activeT = Easing.PowerOut(0f, 1f, 3f, Mathf.InverseLerp(0f, 1.2f, timeSinceBegin));
			if (timeSinceEnd > 0f)
				activeT *= Easing.PowerIn(1f, 0f, 3f, Mathf.InverseLerp(0.3f, 1.5f, timeSinceEnd));
		}

		Pivot.pivot = new Vector2(0.5f, Mathf.Lerp(1.5f, 0.5f, activeT));

		BTN_BeginQuest.interactable = game.Quest.HasCharge;
		// The button shrinks over the first half second of the run and grows back 3.5 to 4 seconds
		// after the end; before BeginQuest, the -1 makes this InverseLerp clamp to 1.
		BTN_BeginQuest.transform.localScale = Vector3.one * Easing.PowerOut(0f, 1f, 3f, timeSinceEnd > 0 ? Mathf.InverseLerp(3.5f, 4f, timeSinceEnd) : Mathf.InverseLerp(0.5f, 0f, timeSinceBegin));


		if ((timeSinceEnd > 0f) && (ResultsUI != null) && !ResultsUI.IsShowing)
		{
			// Show sets IsShowing at once, so this runs a single time even though the panel
			// appears 1.6 seconds later.
			ResultsUI.Show(1.6f);
		}

		if (beginTime >= 0f)
		{
			var timeSinceStart = TimeSinceBegin;

			if ((currentRun == null) || (runProgress >= currentRun.Interactions.Count))
			{
				var roundId = currentRun != null ? currentRun.RoundId + 1 : 0;
				if (roundId <= Run.EndRound)
				{
					// Runs before ComputeRun because ComputeRun skips inactive entities: round 0
					// is scheduled with enemies hidden, and later rounds with them shown.
					NotifyNewRound(roundId);

					currentRun = ComputeRun(roundId, currentRun != null ? currentRun.EndTime : 0f);
					runProgress = 0;
					runEntityStage = 0;
				}
			}

			if (currentRun.Interactions != null)
			{

				// Several interactions can finish in one frame if time has jumped past them; the
				// loop stops at the first one still in progress.
				while (runProgress < currentRun.Interactions.Count)
				{
					var interact = currentRun.Interactions[runProgress];
					var entity = Entities[interact.EntityId];
					if (runEntityStage == 0)
					{
						var prevEntity = entity;
						var walkDuration = interact.WalkDuration;
						if (runProgress > 0)
						{
							var prevInteract = currentRun.Interactions[runProgress - 1];
							prevEntity = Entities[prevInteract.EntityId];
						}

						var t = walkDuration <= float.Epsilon ? 1f : Mathf.InverseLerp(0f, walkDuration, timeSinceStart - interact.BeginTime);

						// Hops are walk seconds times 3, rounded: a 1 second walk gives 3π, so the
						// sine terms are zero at t=1.
						var numHops = Mathf.PI * Mathf.Round(walkDuration * 3f);

						// The sine term varies speed between 0.5 and 1.5 times average within each
						// hop, while shiftedT stays exact at 0 and 1.
						var shiftedT = t - (numHops > 0.001f ? (0.5f * Mathf.Sin(t * numHops) / numHops) : 0f);

						Character.Pivot.anchoredPosition = Vector2.Lerp(prevEntity.SitAnchor, entity.SitAnchor, shiftedT);

						// A tilt of up to 10 degrees, with one full cycle per hop.
						var nod = Mathf.Sin(t * numHops * 2f);
						Character.Pivot.localRotation = Quaternion.AngleAxis(10f * nod, Vector3.forward);

						if (timeSinceStart >= (interact.BeginTime + interact.WalkDuration))
						{
							runEntityStage++;

							if (interact.Action == RunData.InteractInstance.Actions.ChestOpen)
							{
								CreateResourceDeposit(new ResourceSet(Currency.Premium, (1f)), entity.InitialAnchor + new Vector2(0f, 30f));
							}
						}
					}
					if (runEntityStage == 1)
					{
						if (timeSinceStart >= interact.EndTime)
						{
							runEntityStage++;
							if (interact.Action == RunData.InteractInstance.Actions.Attack)
							{
								// Standard currency worth ten seconds of the estimated income.
								CreateResourceDeposit(new ResourceSet(Currency.Standard, (game.EstimateIncomePerSecond() * 10f)), entity.InitialAnchor + new Vector2(0f, 30f));
							}
						}
					}

					if (runEntityStage == 2)
					{
						runProgress++;
						runEntityStage = 0;
					}
					else
						break;
				}
			}

			// Starts at 1, so Entities[0] is never repositioned here.
			for (var i = 1; i < Entities.Length; i++)
			{
				var entity = Entities[i];
				var interact = currentRun.GetInteractionForEntity(i);

				var anchor = entity.InitialAnchor;
				switch (interact.Action)
				{
					case RunData.InteractInstance.Actions.Attack:
						// After its attack ends, the enemy drifts right at 100 pixels per second
						// and drops toward -200 over half a second.
						var t0 = Mathf.Max(0f, timeSinceStart - interact.EndTime);
						anchor += new Vector2(
							t0 * 100f,
							Easing.BackIn(0f, -200f, 0.5f, t0 * 2f));
						break;
					case RunData.InteractInstance.Actions.Die:
						var t1 = Mathf.Max(0f, timeSinceStart - interact.EndTime);
						if (t1 > 0)
						{
							// The character is moved, not the enemy, offset from that enemy's
							// SitAnchor; a Die is always the last interaction, so nothing else
							// sets the character's position afterwards.
							Character.Pivot.anchoredPosition = entity.SitAnchor + new Vector2(
								t1 * -40f,
								Easing.BackIn(0f, -200f, 0.5f, t1 * 2f));
						}
						break;
				}
				entity.Pivot.anchoredPosition = anchor;
			}
		}
	}

	void NotifyNewRound(int roundId)
	{
		// hide old round / start new round
		for (var i = 0; i < Entities.Length; i++)
			if (Entities[i].Type == EntityData.EntityTypes.Enemy)
				Entities[i].SetActive(roundId > 0);
	}

	/// <summary>
	/// The totals feed the results panel; apos is in the space of the character's parent.
	/// </summary>
	void CreateResourceDeposit(ResourceSet income, Vector2 apos)
	{
		if (income.ResourceId == Currency.Standard)
			TotalScraps += income.Amount;
		if (income.ResourceId == Currency.Premium)
			TotalGems += income.Amount;

		var game = Singleton<Game>.Instance;
		game.Deliver(new Game.ResourceDelivery(income, -1f).MakeAnimated(1f).SetSource(Character.Pivot.parent, apos), true);
	}

	[ContextMenu("Begin Quest")]
	public void BeginQuest()
	{
		// Clearing currentRun makes the next Update schedule round 0.
		beginTime = Time.time;
		Run = Singleton<Game>.Instance.Quest.BeginRun();
		TotalScraps = 0;
		TotalGems = 0;

		currentRun = null;
		runProgress = 0;
		NotifyNewRound(0);

		ResultsUI.Hide();
	}
}
