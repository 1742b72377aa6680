/*
 * Runs a stage where towers shoot a queue of enemies and are paid per shot that lands. Upcoming
 * shots from all towers are merged into a time-ordered queue about 10 s ahead. A DMGWalker replays
 * that queue against the spawns' remaining HP to predict which shot finishes each enemy, which
 * drives spawning, planned death times and tower targets. Short steps apply past shots, rebuild
 * the queue and move enemies; long steps clear everything and pay an estimate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SchedDamageBased : ScheduleManager {
	public BoneRenderer BoneRenderer;

	/// <summary>
	/// Enemies in target order; only index 0 is ever hit, because GetTargetOffset returns 0.
	/// </summary>
	private List<SpawnData> spawns = new List<SpawnData>();
	private List<KilledEnemy> killedEnemies = new List<KilledEnemy>();
	/// <summary>
	/// Pending shots ordered by time, each naming a tower by its index in towers.
	/// </summary>
	private List<DamageOutput> dmgOutputs = new List<DamageOutput>();

	[Serializable] public struct DamageOutput {
		public double Time;
		public int TowerId;
		public override string ToString() {
			return this.TowerId+": "+this.Time;
		}
	}
	[Serializable] public struct KilledEnemy {
		public Enemy Enemy;
		public float DeathTime;
	}
	[Serializable] public struct SpawnData {
		public Enemy Enemy;
		public Pathing.Walker Walker;
		public float HPRemaining;
		/// <summary>
		/// Time of the queued shot planned to finish this enemy, or double.MaxValue while there is
		/// none.
		/// </summary>
		public double DieTime;
	}
	/// <summary>
	/// Cursor that replays shots in order: damage accumulates against the current spawn's
	/// HPRemaining and moves on to the next spawn once that is met.
	/// </summary>
	private struct DMGWalker {
		public SchedDamageBased Manager;
		public int EnemyId;
		public float HPDealt;

		public bool HasEnemy => this.EnemyId < this.Manager.spawns.Count;

		public DMGWalker(SchedDamageBased manager) {
			this.Manager = manager;
			this.EnemyId = 0;
			this.HPDealt = 0;
		}

		public void SkipToEnemy(int enemyId) {
			this.EnemyId = enemyId;
			this.HPDealt = 0;
		}

		public Enemy GetEnemy() {
			return this.EnemyId >= 0 && this.EnemyId < this.Manager.spawns.Count
				? this.Manager.spawns[this.EnemyId].Enemy
				: null;
		}
		
		/// <summary>
		/// Returns true when this shot finishes the current spawn; excess damage is discarded. E.g.
		/// HP 10 and shots of 4: 4 and 8 return false, and 12 returns true.
		/// </summary>
		public bool Increment(float amnt) {
			this.HPDealt += amnt;
			if (this.EnemyId >= this.Manager.spawns.Count) return false; // beyond spawned queue, does not count
			if (this.HPDealt < this.Manager.spawns[this.EnemyId].HPRemaining) return false; // still alive
			IncrementEnemy();
			return true;
		}

		public void IncrementEnemy() {
			this.EnemyId++;
			this.HPDealt = 0;
		}
	}

	public override void Initialise(Stage stage) {
		base.Initialise(stage);
		this.BoneRenderer.Initialise(this);
	}
	
	/// <summary>
	/// Drops this tower's pending shots and renumbers the shots of later towers, whose indices fall
	/// by one. This must run before the base call, because GetTowerId needs the tower still
	/// registered.
	/// </summary>
	public override void RegisterTower(ETower tower, bool enable = true) {
		if (!enable) {
			int towerId = this.GetTowerId(tower);
			for (int i = 0; i < this.dmgOutputs.Count; i++) {
				DamageOutput output = this.dmgOutputs[i];
				if (output.TowerId < towerId) continue;
				if (output.TowerId == towerId) this.dmgOutputs.RemoveAt(i--);
				else {
					output.TowerId--;
					this.dmgOutputs[i] = output;
				}
			}
		}
		base.RegisterTower(tower, enable);
	}

	/// <summary>
	/// A tower's target is whichever spawn the replay has reached when that tower's first queued
	/// shot comes up, so shots queued earlier by other towers count as landing first.
	/// </summary>
	public override Enemy GetNextEnemy(ETower tower, out double time) {
		time = -1;
		DMGWalker walker = new DMGWalker(this);
		if (this.dmgOutputs.Count > 0) {
			int startSpawn = this.GetTargetOffset(this.dmgOutputs[0].Time);
			walker.SkipToEnemy(startSpawn);
		}
		for (int i = 0; i < this.dmgOutputs.Count; i++) {
			if (this.towers[this.dmgOutputs[i].TowerId].Tower == tower) {
				time = this.dmgOutputs[i].Time;
				return walker.GetEnemy();
			}
			walker.Increment(this.towers[this.dmgOutputs[i].TowerId].Damage);
		}
		return base.GetNextEnemy(tower, out time);
	}

	public float GetDPS() {
		float dps = 0;
		for (int i = 0; i < this.towers.Count; i++) {
			dps += this.towers[i].Tower.DPS;
		}
		return dps;
	}

	public override void SimUpdate(ref SimTime dt) {
		ResourceSet resources = new ResourceSet(Currency.Standard, 0);
		// Steps over one second drop all enemies and queued shots, and pay the estimated income
		// per second times the step and the tech factor.
		if (dt > 1) {
			this.Clear();
			resources += new ResourceSet(Currency.Standard, this.EstimateIncomePerSecond() * (float)(double)dt * this.Stage.Game.Technology.State.StandardIncomeFactor);
		}
		else {
			this.ApplyDamages(ref dt);
			this.dmgOutputs.Clear();
			this.PullDamages(10f);
			this.UpdateEnemies();
		}

		dt.Deliver(resources, this.Stage.Game);
	}

	public void ApplyDamages(ref SimTime dt) {
		// apply dmg up to current time
		int outputId; for (outputId = 0; outputId < this.dmgOutputs.Count && Stage.dtime > this.dmgOutputs[outputId].Time; outputId++) {
			DamageOutput output = this.dmgOutputs[outputId];
			// still pending enemies, this output works
			int laneId = this.dmgOutputs[outputId].TowerId;
			LaneData laneData = this.towers[laneId];
			int spawnId = this.GetTargetOffset(output.Time);
			if (spawnId >= this.spawns.Count)
				continue;
			// ApplyDamage removes the spawn when this hit takes its remaining HP.
			bool kills = this.spawns[spawnId].HPRemaining <= laneData.Damage;
			ResourceSet delta = this.ApplyDamage(spawnId, laneId, this.dmgOutputs[outputId].Time);
			ESlot slot = laneData.Tower.Stage.TryGetSlotForEntity(laneData.Tower);
			if (slot != null) {
				slot.Stats.Damage += laneData.Damage;
				if (kills) slot.Stats.Kills++;
			}
			
			dt.Deliver(delta, Stage.Game);
			this.dmgOutputs.RemoveAt(outputId--);
		}
	}

	public void PullDamages(float duration) {
		// Seeds an empty queue with the first shot at or after now, then chains up to 20 more,
		// stopping at a shot at or past now plus duration.
		if (this.dmgOutputs.Count == 0) {
			DamageOutput start = this.GetFirstOutput();
			if (start.TowerId >= 0) this.dmgOutputs.Add(start);
		}
		if (this.dmgOutputs.Count > 0) {
			DamageOutput cursor = this.dmgOutputs[this.dmgOutputs.Count-1];
			double endTime = this.Stage.dtime + duration;
			// pull up to 20 dmgOutputs, and until the end time
			for (int i = 0; i < 20; i++) {
				cursor = this.GetNextOutput(cursor);
				if (cursor.TowerId == -1 || cursor.Time >= endTime) break;
				this.dmgOutputs.Add(cursor);
			}
		}
	}

	public void UpdateEnemies() {
		float dps = this.GetDPS();
		
		// plan spawns start->current
		DMGWalker spawnWalker = new DMGWalker(this);
		if (this.dmgOutputs.Count > 0) {
			int startSpawn = this.GetTargetOffset(this.dmgOutputs[0].Time);
			spawnWalker.SkipToEnemy(startSpawn);
		}
		// Replays the queue. Whenever the replay runs past the last spawn, a new enemy is created
		// hidden at the path start and the shot counts against it.
		int spawnOutputIterator; for (spawnOutputIterator = 0; spawnOutputIterator < this.dmgOutputs.Count; spawnOutputIterator++) {
			DamageOutput spawnOutput = this.dmgOutputs[spawnOutputIterator];
			float damage = this.towers[spawnOutput.TowerId].Damage;
			if (!spawnWalker.HasEnemy) {
				int enemyId = this.GetMaxEnemy(dps);
				Enemy enemy = this.Enemies.SelectRandom(0, enemyId);
				float hpTime = enemy.HP / dps;
				SpawnData spawnData = new SpawnData {
					DieTime = double.MaxValue,
					Enemy = UnityExt.Instantiate(enemy, this.transform, true, true),
					HPRemaining = enemy.HP,
					Walker = this.Pathing != null ? this.Pathing.BeginWalker() : default
				};
				spawnData.Enemy.Initialise(this);
				spawnData.Enemy.gameObject.SetActive(false);
				spawnData.Enemy.transform.position = spawnData.Walker.GetPosition(0);
				if (spawnData.Enemy.EnableFlip && UnityEngine.Random.value < 0.5f) {
					spawnData.Enemy.Animator.transform.localScale = Vector3.Scale(spawnData.Enemy.Animator.transform.localScale, new Vector3(-1, 1, 1));
				}
				this.spawns.Add(spawnData);
			}

			int spawnId = spawnWalker.EnemyId;
			if (spawnWalker.Increment(damage)) {
				SpawnData cache = this.spawns[spawnId];
				cache.DieTime = spawnOutput.Time;
				this.spawns[spawnId] = cache;
			}
		}

		// If more than two spawns are left unkilled by the queued shots, the front one is removed,
		// one per update.
		if (this.spawns.Count - spawnWalker.EnemyId > 2) {
			// Clear lingering
			SpawnData lingering = this.spawns[0];
			this.KillEnemy(lingering.Enemy);
			this.spawns.RemoveAt(0);
		}
			

		// step spawns until Current
		for (int i = 0; i < this.spawns.Count; i++) {
			SpawnData spawnData = this.spawns[i];
			double timeDiff = spawnData.DieTime - this.Stage.dtime;
			// Spawns past their DieTime or at the end of their path are killed with no hit
			// direction.
			if (timeDiff < 0 || (spawnData.Walker.IsValid && spawnData.Walker.IsAtEnd)) {
				// This should be impossible. Killed stuck monsters (despawn)
				this.KillEnemy(spawnData.Enemy);
				this.spawns.RemoveAt(i--);
			} else {
				// this could be ~timeDiff, but a waiter, if necessary
				if (spawnData.Walker.IsValid) {
					float remAmount = spawnData.Walker.EstimateRemaining();
					double timeSinceLastHit = this.Stage.time - spawnData.Enemy.GetLastHitTime();
					// Time the enemy is behind schedule: the time to walk to 2.5 units before the
					// path end at Speed, minus the time left until its planned death. Unplanned
					// enemies have a huge timeDiff, so they stay hidden.
					double dt = (remAmount - 2.5f) / spawnData.Enemy.Speed - timeDiff;
					if (dt > 0) {
						spawnData.Enemy.gameObject.SetActive(true);
						// slow down right after a hit, otherwise catch up
						spawnData.Walker.MoveForward(Mathf.Lerp(Time.deltaTime * Mathf.InverseLerp(0, .5f, (float)timeSinceLastHit), (float)dt, Mathf.Clamp01(Time.deltaTime / 2)) * spawnData.Enemy.Speed);
                    }

					if (spawnData.Enemy.gameObject.activeSelf) {
						spawnData.Walker.PushToTransform(spawnData.Enemy.transform, 1f);
						spawnData.Enemy.transform.localPosition += spawnData.Enemy.GetHitDelta(this.Stage.dtime);
					}
				} else {
					Vector3 pos = spawnData.Enemy.transform.localPosition;
					// Without a path, the enemy stands Speed × timeDiff along z and hops 0.1 units
					// high each second; e.g. y is 0.1 at timeDiff 0.25.
					pos.y = .1f * (float)Math.Abs(Math.Sin(timeDiff * Math.PI * 2));
					pos.z = (float)(spawnData.Enemy.Speed * timeDiff);
					spawnData.Enemy.transform.localPosition = pos;
					spawnData.Enemy.transform.localRotation = Quaternion.LookRotation(Vector3.back);
				}
				this.spawns[i] = spawnData;
			}
		}

		// Enemies killed without bones walk off: they are destroyed once 5 units sideways, and
		// otherwise turned up to 120° past facing back and sped up to 2.5 units per second over
		// 0.5 s.
		for (int i = 0; i < this.killedEnemies.Count; i++) {
			KilledEnemy killedEnemy = this.killedEnemies[i];
			Enemy enemy = killedEnemy.Enemy;
			Transform trans = enemy.transform;
			float dt = Time.time - killedEnemy.DeathTime;
			if (dt < 0) {
				// Standing while I die
				Vector3 p = trans.position;
				p.y = Mathf.Lerp(p.y, 0, Easing.StatefulPowerIn(dt+.6f, Time.deltaTime, .3f));
				p += -trans.forward * Time.deltaTime * (4/.6f * -dt);
				trans.position = p;
				
			} else if (Mathf.Abs(trans.localPosition.x) > 5) {
				// Out of sight
				Destroy(enemy.gameObject);
				this.killedEnemies.RemoveAt(i--);
			} else {
				// Flip to side
				int sign = trans.localPosition.x < 0 ? 1 : -1;
				trans.rotation = Quaternion.AngleAxis(180 + Easing.PowerInOut(0, sign * 60, 2, Mathf.InverseLerp(.1f, .45f, dt)) + Easing.PowerInOut(0, sign * 60, 2, Mathf.InverseLerp(.1f, 1.2f, dt)), Vector3.up);
				trans.position += trans.forward * Time.deltaTime * 2.5f * Mathf.InverseLerp(0, .5f, dt);

				trans.localPosition += enemy.GetHitDelta(this.Stage.dtime) - enemy.GetHitDelta(this.Stage.dtime - Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// Enemies with Bones go to BoneRenderer with a ground-plane direction away from the tower, or
	/// zero without one; others join the walk-off list.
	/// </summary>
	void KillEnemy(Enemy enemy, ETower tower = null) {
		if (enemy.Bones != null) {
			Vector3 dir = tower != null ? enemy.transform.position - tower.transform.position : Vector3.zero;
			dir.y = 0;
			this.BoneRenderer.NotifyDeath(enemy, dir.normalized);
		} else {
			this.killedEnemies.Add(new KilledEnemy {
				Enemy = enemy,
				DeathTime = Time.time
			});
		}
	}

	int GetTargetOffset(double time) {
		return 0;
	}

	/// <summary>
	/// Counts leading Enemies entries until one has more HP than six seconds of total DPS, never
	/// below 1; e.g. DPS 5 and HPs 10, 20, 40 give 2.
	/// </summary>
	int GetMaxEnemy(float dps) {
		int enemyCap = 1;
		for (; enemyCap < this.Enemies.Length; enemyCap++) {
			if (this.Enemies[enemyCap].HP > dps * 6) break;
		}
		return enemyCap;
	}

	public override void Clear() {
		this.dmgOutputs.Clear();
		for (int i = 0; i < this.killedEnemies.Count; i++) {
			Destroy(this.killedEnemies[i].Enemy.gameObject);
		}
		this.killedEnemies.Clear();
		while (this.spawns.Count > 0) {
			Destroy(this.spawns[this.spawns.Count-1].Enemy.gameObject);
			this.spawns.RemoveAt(this.spawns.Count-1);
		}
	}

	/// <summary>
	/// Every shot pays IncomePerShot times the tech factor, whatever its damage. HPRemaining can go
	/// negative, and a kill removes the spawn, so later indices shift down.
	/// </summary>
	ResourceSet ApplyDamage(int spawnId, int laneId, double time) {
		LaneData laneData = this.towers[laneId];
		float damage = laneData.Damage;

		if (this.gameObject.activeInHierarchy) Singleton<Scene>.Instance.CameraManager.Shake(laneData.Tower.Type.ShootShake, .2f);
		// Apply changes
		ResourceSet income = new ResourceSet(Currency.Standard, 0);
		SpawnData spawnData = this.spawns[spawnId];
		float f = Mathf.Min(spawnData.HPRemaining, damage) / spawnData.Enemy.HP;
		spawnData.HPRemaining -= damage;
		spawnData.Enemy.NotifyHit(laneData.Tower, time);
		this.spawns[spawnId] = spawnData;
		Game game = Singleton<Game>.Instance;
		income += laneData.Tower.Type.IncomePerShot * game.Technology.State.StandardIncomeFactor;

		Vector3 dir = spawnData.Enemy.transform.position - laneData.Tower.transform.position;
		dir.y = 0;
		dir.Normalize();
		spawnData.Enemy.NotifyHPUpdate(this.spawns[spawnId].HPRemaining / spawnData.Enemy.HP, dir);
		if (this.spawns[spawnId].HPRemaining <= 0) {
			this.KillEnemy(spawnData.Enemy, laneData.Tower);
			this.spawns.RemoveAt(spawnId);
		}
		if (income.Amount > 0 && this.IsVisible) {
			if (this.IncomePrefab != null) this.IncomePrefab.Create(laneData.Tower.transform, laneData.Tower.GetIncomePosition(), income);
			CameraManager cam = Singleton<Scene>.Instance.CameraManager;

			if (this.DamageEffect != null && this.DamageEffect.enabled) {
				Vector3 start = spawnData.Enemy.transform.position;
				start.y = .5f;
				this.DamageEffect.AddInstance(new ResourceZoomer.ZoomInitData(cam.MainCamera, start, 0).SetCount_Resource(income).SetTimes(0, 1, .5f).SetBounce(new Vector3(1, 0, 1), dir * .5f));
			}
		}

		return income;
	}

	#region TowerTesting
	public DamageOutput GetFirstOutput() {
		return this.GetNextOutput(new DamageOutput { Time = this.Stage.dtime, TowerId = -1 });
	}
	/// <summary>
	/// Picks the earliest next shot over the attacking towers. Towers at or below last's index skip
	/// shots exactly at last.Time, and the strict comparison keeps the lower index on ties, so
	/// equal-time shots come out in tower order without repeats. Returns TowerId -1 when no tower
	/// attacks.
	/// </summary>
	public DamageOutput GetNextOutput(DamageOutput last) {
		DamageOutput earliest = new DamageOutput {TowerId = -1};
		for (int i = 0; i < this.towers.Count; i++) {
			ETower tower = this.towers[i].Tower;
			if (!tower.IsAttacking) continue;
			int attackId = this.GetNextAttackId(tower, last.Time, i <= last.TowerId);
			double time = this.GetAttackTime(tower, attackId);
			if (earliest.TowerId == -1 || time < earliest.Time) {
				earliest = new DamageOutput { Time = time, TowerId = i };
			}
		}
		return earliest;
	}
	#endregion
}
