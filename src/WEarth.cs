/*
 * Manages a fixed array of stages, only one of which is active at a time. A stage switch can be
 * instant or animated. Switching sets the integer stage id at once. A float position then eases
 * toward it each frame in Update, playing a whoosh sound whenever it crosses a stage boundary. The
 * camera stage is tracked apart from the logical stage, so the shown stage can lag behind during a
 * transition. Tower ids are global across stages: each stage's tower types start at their own
 * BaseIndex.
 */
using System;
using UnityEngine;

public class WEarth : World
{
	public Stage[] Stages;
	float stageChangeTime = 0f;
	
	int stageId = -1;
	/// <summary>
	/// Fractional stage position that Update eases toward stageId; a value between two integers
	/// means a transition is in progress.
	/// </summary>
	float stageIdF = -1;
	/// <summary>
	/// Stage whose camera is currently pushed and whose object is active; -1 means none.
	/// </summary>
	int camStage = -1;

	public float TimeSinceStageChange { get { return Time.time - stageChangeTime; } }
	public int StageId { get { return stageId; } }
	public override Stage Stage { get { return stageId < 0 ? null : Stages[stageId]; } }
	public override Camera Camera { get { return Stage == null ? null : Stage.Camera; } }
	public float StageIdF {
		get { return stageIdF; }
		set {
			stageIdF = value;
			this.stageChangeTime = Time.time;
		}
	}

	public Sequence_StageTransition StageTransition;
	public PhoenixManager PhoenixManager;

	public AudioSourceRandomizer Sound_WooshIn;
	public AudioSourceRandomizer Sound_WooshOut;

	public void Initialise()
	{
		// Every stage starts inactive, so none is visible until SetCameraStage activates one.
		for (int i = 0; i < Stages.Length; i++)
		{
			Stages[i].gameObject.SetActive(false);
			Stages[i].Initialise(this);
		}
	}



	/// <param name="animate">Animates the transition from the current stage to the new one.</param>
	public void SetActiveStageId(int id, bool animate = false)
	{
		// Out-of-range ids above the array fall back to -1, meaning no active stage.
		if (id >= Stages.Length)
		{
			id = -1;
		}
		if (this.stageId == id)
			return; // Already set.
		Stage oldStage = this.Stage;
		// With no previous stage, or without animation, the float position and camera jump
		// straight to the target; otherwise Update moves them over time.
		if (this.stageId == -1 || !animate)
		{
			this.stageIdF = id;
			SetCameraStage(id);
		}
		this.stageId = id;

		// Gives a tent-shaped head start: with the last change 0.1 s ago, t = 0.4 and the result
		// is (1 - 0.6) * 0.25 = 0.1. It rises to 0.25 at 0.25 s and falls back to 0 from 0.5 s on.
		float shortTransitionDur = (1f - Mathf.Clamp01(Mathf.Abs(1f - this.TimeSinceStageChange / 0.25f))) * 0.25f;
		this.stageChangeTime = Time.time - shortTransitionDur;

		Stage newStage = this.Stage;
		NotifyStageChanged(oldStage, newStage);
	}

	public void SetActiveStage(Stage stage, bool animate = false)
	{
		var id = Stages.IndexOf(stage);
		SetActiveStageId(id, animate);
	}
	
	public void ForceStageChangeQuick()
	{
		this.stageChangeTime = Time.time - 0.25f;
	}

	/// <summary>
	/// Re-sends deactivation then activation to the current stage.
	/// </summary>
	public void NotifyStageChanged() { NotifyStageChanged(this.Stage, this.Stage); }
	void NotifyStageChanged(Stage oldStage, Stage newStage)
	{
		// The phoenix manager is cleared before the stages are told of the change.
		if (PhoenixManager != null)
			PhoenixManager.Clear();
		if(oldStage != null)
			oldStage.NotifyActivation(false);
		if (newStage != null)
			newStage.NotifyActivation(true);
	}




	public float EstimateIncomePerSecond_Base()
	{
		float sum = 0;
		for (int i = 0; i < Stages.Length; i++)
			sum += Stages[i].EstimateIncomePerSecond();
		return sum;
	}

	
	
	public void SetCameraStage(int stageId)
	{
		if (this.camStage == stageId)
			return;

		// The old camera is popped and its stage hidden before the new stage is shown and its
		// camera pushed.
		if (this.camStage >= 0)
		{
			Stage stage = Stages[this.camStage];
			Singleton<Scene>.Instance.CameraManager.PopCamera(stage.Camera);
			stage.gameObject.SetActive(false);
		}
		this.camStage = stageId;
		if (this.camStage >= 0)
		{
			Stage stage = Stages[this.camStage];
			stage.gameObject.SetActive(true);
			Singleton<Scene>.Instance.CameraManager.PushCamera(stage.Camera);
		}
	}
	
	public void Update()
	{
		const float STAGE_TRANSITION_CURVE_DUR = 0.5f;
		
		// The offset is picked before the lerp, so the sound fires on the first frame the position
		// leaves an integer. Moving up from 0, prev = floor(-0.001) = -1 and then curr = 0. Moving
		// down from 1, prev = floor(0.001) = 0 and then curr = -1.
		float stageOffset = stageIdF < stageId ? 0.001f : 0.999f;
		int prevStageId = Mathf.FloorToInt(stageIdF - stageOffset);

		// The lerp factor comes from time since the last change, the frame delta, a 0.5 s curve
		// and power 4.
		stageIdF = Mathf.Lerp(stageIdF, stageId, Easing.StatefulPowerInOut(TimeSinceStageChange, Time.deltaTime, STAGE_TRANSITION_CURVE_DUR, 4));
		
		int currStageId = Mathf.FloorToInt(stageIdF - stageOffset);

		if (currStageId > prevStageId)
			Sound_WooshOut.PlayOrNull();
		else if (currStageId < prevStageId)
			Sound_WooshIn.PlayOrNull();

		StageTransition.UpdateCamera();
	}
	
	public override void SimUpdate(ref SimTime dt)
	{
		base.SimUpdate(ref dt);

		// Every stage is simulated, not just the active one.
		for (int i = 0; i < Stages.Length; i++)
		{
			Stage stage = Stages[i];
			stage.SimUpdate(ref dt);
		}
	}

	public Stage GetNextStage(Stage stage)
	{
		int index = Array.IndexOf(Stages, stage);
		// The stage must be found and must not be the last, or the index is out of range.
		return Stages[index + 1];
	}

	public int ComputeMaxTowerId()
	{
		// Scans from the last stage back and returns the highest tower type id in the latest stage
		// that holds any tower. It returns -1 if no stage does.
		for (int i = Stages.Length - 1; i >= 0; i--)
		{
			var stage = Stages[i];
			int maxId = -1;
			for (int j = 0; j < stage.Entities.Count; j++)
			{
				var t = stage.Entities[j] as ETower;
				if (t == null)
					continue;
				var tId = stage.TowerTypes.GetId(t.Type);
				if (tId > maxId)
					maxId = tId;
			}
			if (maxId >= 0)
				return maxId;
		}
		return -1;
	}
	
	public int GetTowerTypeId(TowerType item)
	{
		Stage stage;
		return GetTowerTypeId(item, out stage);
	}

	public int GetTowerTypeId(TowerType item, out Stage stage)
	{
		stage = null;
		// Searches from the last stage back. On failure, stage is left as the last one examined:
		// Stages[0], or null if there are no stages.
		for (int i = Stages.Length - 1; i >= 0; i--)
		{
			stage = Stages[i];
			if (stage.TowerTypes == null)
				continue;

			int id = stage.TowerTypes.GetId(item);
			if (id >= 0)
				return id;
		}
		return -1;
	}

	public void DeltaStage(int stageD, bool animate = false)
	{
		// The result is clamped to a valid index, so this never clears the stage.
		this.SetActiveStageId(Mathf.Clamp(this.StageId + stageD, 0, Stages.Length - 1), animate);
	}

	public override void Prestige()
	{
		base.Prestige();

		for (int i = 0; i < Stages.Length; i++)
			Stages[i].Prestige();

		this.SetActiveStageId(0);
	}

	public static void Serialize(Serializer serializer, WEarth world)
	{
		var stages = world == null ? null : world.Stages;
		// Always writes exactly four stage records, so a non-null world needs at least four
		// stages; the active id is written as a single byte.
		const int StageCount = 4;
		for (int i = 0; i < StageCount; i++)
			Stage.Serialize(serializer, stages == null ? null : stages[i]);
		byte activeStageId = (byte)(world == null ? 0 : world.StageId);
		serializer.Serialize(ref activeStageId);
	}

	public int GetTowerCount()
	{
		for (int i = Stages.Length - 1; i >= 0; i--)
		{
			var types = Stages[i].TowerTypes;
			// The last stage with tower types holds the highest ids, so its base plus its count is
			// the total.
			if (types != null)
				return types.BaseIndex + types.Towers.Length;
		}
		return -1;
	}

	public TowerType GetTowerType(int towerId)
	{
		for (int i = Stages.Length - 1; i >= 0; i--)
		{
			var types = Stages[i].TowerTypes;
			if (types == null)
				continue;
			// The first stage from the end whose base is not above the id owns it. With bases 0
			// and 5, id 7 maps to Towers[2] of the second stage.
			if (types.BaseIndex <= towerId)
				return types.Towers[towerId - types.BaseIndex];
		}
		return null;
	}
	
	public int GetTowerId(TowerType type)
	{
		int stageId;
		return GetTowerId(type, out stageId);
	}


	public int GetTowerId(TowerType type, out int stageId)
	{
		stageId = 0;
		for (int i = 0; i < Stages.Length; i++)
		{
			var types = Stages[i].TowerTypes;
			if (types == null)
				continue;
			int id = types.GetId(type);
			if (id >= 0)
			{
				stageId = i;
				return id;
			}
		}
		return -1;
	}

	/// <summary>
	/// Clears the active stage for the duration of a using block and restores it on Dispose. Nested
	/// holds restore in order: an inner hold records -1 and restores -1, and then the outer hold
	/// restores the real id.
	/// </summary>
	public struct StageChangeHold : IDisposable
	{
		/// <summary>
		/// Static, so it counts live holds across all worlds.
		/// </summary>
		public static int HoldCount = 0;
		public readonly WEarth World;
		public int OldStageId;
		public StageChangeHold(WEarth world)
		{
			++HoldCount;
			this.World = world;
			OldStageId = world.StageId;
			World.SetActiveStageId(-1);
		}

		public void Dispose()
		{
			World.SetActiveStageId(OldStageId);
			--HoldCount;
		}
	}
}
