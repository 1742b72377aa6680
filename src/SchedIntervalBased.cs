/*
 * Runs a stage where elephants spawn at randomised intervals, walk the Pathing route and are
 * returned at its end, while each attacking tower is paid per shot falling in the step. Spawning
 * catches up on missed slots up to a cap, and each tower's target is the elephant nearest it at
 * its next shot time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SchedIntervalBased : ScheduleManager {
	public EElephant[] ElephantPrefabs;

	private List<Spawn> spawns = new List<Spawn>();
	public float IntervalBase = 3f;
	public float IntervalRandom = 1f;
	float interval = -1;
	
	private List<EElephant> spawnPool = new List<EElephant>();
	
	private struct Spawn {
		public float StartTime;
		
		public EElephant Elephant;
		
		public List<Enemy> Enemies;
		public Pathing.Walker Walker;
	}

	public override void Initialise(Stage stage) {
		// Intervals are IntervalBase plus up to IntervalRandom seconds, 3 to 4 s by default, and
		// are re-rolled after each spawn.
		this.interval = this.IntervalBase + this.IntervalRandom*UnityEngine.Random.value;
		base.Initialise(stage);
	}

	public override Enemy GetNextEnemy(ETower tower, out double time) {
		return this.GetNextEnemy(tower, this.Stage.time, out time);
	}
	
	/// <summary>
	/// Predicts each elephant's place at the tower's next shot. With no elephants, the base call
	/// returns null and resets time to -1.
	/// </summary>
	public Enemy GetNextEnemy(ETower tower, float stime, out double time) {
		int idx = -1;
		float distSqr = float.MaxValue;
		time = this.GetAttackTime(tower, this.GetNextAttackId(tower, stime));
		for (int i = 0; i < spawns.Count; i++) {
			Spawn spawn = spawns[i];
			float nDistSqr = (spawn.Elephant.GetPositionAt(time) - tower.transform.position).sqrMagnitude;
			if (nDistSqr < distSqr) {
				idx = i;
				distSqr = nDistSqr;
			}
		}
		
		return idx >= 0 ? spawns[idx].Elephant : base.GetNextEnemy(tower, out time);
	}

	public override void SimUpdate(ref SimTime dt) {
		base.SimUpdate(ref dt);
		for (int i = 0; i < this.spawns.Count; i++) {
			Spawn spawn = this.spawns[i];
			// Be lazy, walk a loop!
			spawn.Walker.MoveForward(spawn.Elephant.Speed * (float)(double)dt);

			if (spawn.Walker.IsAtEnd) {
				spawn.Elephant.Return();
				this.spawns.RemoveAt(i--);
			} else {
				this.spawns[i] = spawn;
			}
		}
		float lastTime = this.spawns.Count == 0 ? float.MinValue : this.spawns[this.spawns.Count-1].StartTime;
		// Catch-up starts no earlier than 2.5 intervals ago, so a long gap spawns only a few
		// elephants, e.g. two if the interval stays the same.
		lastTime = Mathf.Max(lastTime, this.Stage.time - this.interval*2.5f);
        if (isActiveAndEnabled) {

			while (lastTime + this.interval <= this.Stage.time) {
				lastTime += this.interval;
				int spawnId = this.SpawnAt(lastTime);
				Spawn spawn = this.spawns[spawnId];
				// A catch-up spawn is advanced by the time since its slot, so it appears where it
				// would be had it spawned on time.
				spawn.Walker.MoveForward(spawn.Elephant.Speed * (float)(this.Stage.time - lastTime));
				this.spawns[spawnId] = spawn;
				this.interval = this.IntervalBase + this.IntervalRandom * UnityEngine.Random.value;
			}

			for (int i = 0; i < spawns.Count; i++) {
				Spawn spawn = spawns[i];
				spawn.Walker.PushToTransform(spawn.Elephant.transform, 1f);
			}
		}
		
		// Income popups are skipped for steps of 3 s or more and on hidden stages, though the
		// income is still paid.
		bool showIncome = dt.DT < 3;
		for (int i = 0; i < this.towers.Count; i++) {
            ETower tower = this.towers[i].Tower;
			if (!tower.IsAttacking) continue;
			int atk = this.GetAttacksWithin(tower, dt.OldTime, dt.NewTime);
			if (atk > 0) {
				Game game = Singleton<Game>.Instance;
				ResourceSet incomePerHit = tower.Type.IncomePerShot * game.Technology.State.StandardIncomeFactor;
				// Pays each attack that falls within the step.
				dt.Deliver(incomePerHit * atk, Singleton<Game>.Instance);
				if (showIncome && IsVisible) {
					double est;
					Enemy target = this.GetNextEnemy(tower, (float)dt.OldTime, out est);
					Vector3 pos = target != null ? target.transform.position : Vector3.zero;
					if (this.IncomePrefab != null) this.IncomePrefab.Create(tower.transform, tower.GetIncomePosition(), incomePerHit);
				}
			}
        }
	}


	private int SpawnAt(float time) {
		Spawn spawn = new Spawn {
			StartTime = time,
			Walker = this.Pathing.BeginWalker(),
			Elephant = this.ElephantPrefabs.SelectRandom().InstantiatePooled(this.transform)
		};
		spawn.Elephant.NotifySpawn();
		this.spawns.Add(spawn);
		return this.spawns.Count-1;
	}
    


}
