/*
 * Holds an enemy's stats and its reactions to hits: recent hits give a fading knockback offset,
 * and HP thresholds toggle attached props. Schedulers call NotifyHit and NotifyHPUpdate when
 * damage lands, and read GetHitDelta when placing the enemy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour {
	[NonSerialized] public ScheduleManager Scheduler;
	public float HP;
	public ResourceSet Income;
	public float Speed = .8f;
	public Animator Animator;
	public bool EnableFlip;
	public HPProp[] Props;
	public DeathBones Bones;
	
	public List<HitInstance> HitInstances = new List<HitInstance>();
	
	public struct HitInstance {
		public ETower Source;
		public double Time;
		public Vector3 Direction;
	}

	public void Initialise(ScheduleManager scheduler) {
		this.Scheduler = scheduler;
	}

	public Vector3 GetPositionAt(double etime) {
		Vector3 v = this.transform.position;
		v.z -= this.Speed * (float)(etime - Singleton<Game>.Instance.time);
		return v;
	}
	
	/// <summary>
	/// hpN is the remaining HP fraction. A prop stays shown while hpN exceeds its threshold, and on
	/// a visible damage-based stage a prop that gets hidden gets a flung bone copy.
	/// </summary>
	public void NotifyHPUpdate(float hpN, Vector3 hitDir) {
		for (int i = 0; i < this.Props.Length; i++) {
			HPProp prop = this.Props[i];
			bool shouldShow = hpN > prop.HP;
			if (shouldShow == prop.Transform.gameObject.activeSelf) continue;
			if (!shouldShow) {
				if (this.Scheduler is SchedDamageBased m && m.IsVisible) m.BoneRenderer.CloneBone(prop.Transform, hitDir);
			}
			prop.Transform.gameObject.SetActive(shouldShow);
		}
	}

	public double GetLastHitTime() {
		return this.HitInstances.Count > 0 ? this.HitInstances[this.HitInstances.Count-1].Time : -1;
	}
	/// <summary>
	/// Each hit pushes along its Direction by .5x/(x²+1), where x is five times the seconds since
	/// the hit, so the push peaks at 0.25 after 0.2 s.
	/// </summary>
	public Vector3 GetHitDelta(double time) {
		Vector3 amount = Vector3.zero;
		for (int i = 0; i < this.HitInstances.Count; i++) {
			HitInstance hitInstance = this.HitInstances[i];
			double dt = Math.Max(0, time - hitInstance.Time) * 5;
			amount += hitInstance.Direction * (float)(.5 * dt / (dt*dt+1));
		}
		return amount;
	}
	public void NotifyHit(ETower tower, double time) {
		// Only leading hits at least 2 s older than this one are dropped, so hits must arrive in
		// time order.
		int cutoff = 0;
		for (; cutoff < this.HitInstances.Count; cutoff++) {
			if (time < this.HitInstances[cutoff].Time + 2) break;
		}
		if (cutoff > 0) this.HitInstances.RemoveRange(0, cutoff);
		this.HitInstances.Add(new HitInstance {
			Time = time,
			Source = tower,
			Direction = Vector3.Scale(this.transform.position - tower.transform.position, new Vector3(1, 0, 1)).normalized
		});
	}

	[Serializable]
	public struct HPProp {
		public Transform Transform;
		public float HP;
	}
}
