/*
 * Base scheduler for a stage: it keeps the registered towers as an indexed lane list and supplies
 * shot-timing math for subclasses, which override SimUpdate to pay income. Shots are numbered per
 * tower, and each ShootInterval cycle holds one shot per ShootOffsets entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ScheduleManager : MonoBehaviour{
	[NonSerialized]
	public Stage Stage;
	protected List<LaneData> towers = new List<LaneData>();
	public Enemy[] Enemies;
	public IncomeDisplay IncomePrefab;
	public Pathing Pathing;
	public ResourceZoomer DamageEffect;

	public float time => this.Stage.time;
	public double dtime => this.Stage.dtime;
	public bool IsVisible => this.Stage.IsVisible;

	public virtual void Initialise(Stage stage) {
		this.Stage = stage;
	}

	/// <summary>
	/// Disabling removes every lane holding the tower, which shifts later lane indices down.
	/// </summary>
	public virtual void RegisterTower(ETower tower, bool enable = true) {
		if (enable) this.towers.Add(new LaneData { Tower = tower });
        else {
	        for (int i = 0; i < this.towers.Count; i++) {
		        if (this.towers[i].Tower != tower) continue;
		        this.towers.RemoveAt(i--);
	        }
        }
	}

	public int GetTowerId(ETower tower) {
        for (int i = 0; i < this.towers.Count; i++) {
            if (this.towers[i].Tower == tower) return i;
        }
        return -1;
    }

	public virtual Enemy GetNextEnemy(ETower tower, out double time) {
		time = -1;
		return null;
	}
	
	public virtual float EstimateIncomePerSecond() {
		float amount = 0;
		for (int i = 0; i < this.towers.Count; i++) {
            amount += this.towers[i].Tower.Type.IncomePerSecond.Amount;
        }
		return amount;
	}
	
	public virtual float EstimateIncomePerSecond(TowerType type) {
		return type.IncomePerSecond.Amount;
	}

	public virtual void SimUpdate(ref SimTime dt) {}
	public virtual void Clear() {}

	public class LaneData {
		public ETower Tower;
		public double NextShootTime;
		public float Damage => this.Tower.Damage;
	}

	#region Ability Tower Shoots
	/// <summary>
	/// Returns the first shot at or after lastTime; ignoreNow also skips shots exactly at lastTime.
	/// </summary>
	public int GetNextAttackId(ETower tower, double lastTime, bool ignoreNow = false) {
		float tphase = tower.ShootPhase;
		float tintr = tower.Type.ShootInterval;
		float[] toffs = tower.Type.ShootOffsets;
		int start = this.GetAttackId(tphase, toffs, tintr, lastTime);
		for (; this.GetAttackTime(tower, start) < lastTime; start++) {}
		if (ignoreNow) {
			for (; this.GetAttackTime(tower, start) == lastTime; start++) {}
		}

		return start;
	}

	/// <summary>
	/// Counts shots timed in (time0, time1], since each id is the first shot strictly after its
	/// bound.
	/// </summary>
	public int GetAttacksWithin(ETower tower, double time0, double time1) {
		float tphase = tower.ShootPhase;
		float tintr = tower.Type.ShootInterval;
		float[] toffs = tower.Type.ShootOffsets;
        int attack0 = this.GetAttackId(tphase, toffs, tintr, time0);
        int attack1 = this.GetAttackId(tphase, toffs, tintr, time1);
        return attack1 - attack0;
	}

	/// <summary>
	/// Shot id is cycle × offset count + offset index. E.g. phase 0.5, interval 2 and offsets {0,
	/// 0.3}: id 3 is cycle 1, offset 1, at 2.8.
	/// </summary>
	public double GetAttackTime(ETower tower, int attackId) {
		float[] toffs = tower.Type.ShootOffsets;
		return tower.ShootPhase + attackId / toffs.Length * (double)tower.Type.ShootInterval + toffs[attackId % toffs.Length];
	}
    private int GetAttackId(double tphase, float[] toffs, double tintr, double time) {
		// Starts one cycle before the floor estimate so offsets reaching into the next cycle
		// aren't missed, then scans forward to the first shot after time.
		int i = Mathf.FloorToInt((float)((time - tphase) / tintr));
		i--;
		for (;;) {
			for (int j = 0; j < toffs.Length; j++) {
				double attackTime = tphase + i * tintr + toffs[j];
				if (attackTime > time) return i*toffs.Length+j;
			}
			i++;
		}
	}
	#endregion
}
