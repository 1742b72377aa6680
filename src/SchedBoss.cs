using UnityEngine;

public class SchedBoss : ScheduleManager {
	public override void SimUpdate(ref SimTime dt) {
		base.SimUpdate(ref dt); Game game = Singleton<Game>.Instance;
		for (int i = 0; i < this.towers.Count; i++) {
            LaneData laneData = this.towers[i];
			// Frames longer than 3 seconds pay IncomePerSecond times dt and the tech factor, and reset
			// the pending shot, so no shot timing or animation runs.
			if (dt.DT > 3) {
				// Skipped many iterations, deliver income in bulk and skip
				TowerType t = laneData.Tower.Type;
				dt.Deliver(t.IncomePerSecond * (float)dt.DT * game.Technology.State.StandardIncomeFactor, game);
				laneData.NextShootTime = -1;
				continue;
			}
			
			ETower tower = laneData.Tower;
			if (!tower.IsAttacking) continue;
			// -1 means no shot is scheduled yet. A due shot pays IncomePerShot times the tech
			// factor once, then clears.
			if (laneData.NextShootTime >= 0 && this.dtime >= laneData.NextShootTime) {
				ResourceSet income = tower.Type.IncomePerShot * game.Technology.State.StandardIncomeFactor;
				dt.Deliver(income, game);
				laneData.NextShootTime = -1;
				if (tower.isActiveAndEnabled && this.IncomePrefab != null) {
					this.IncomePrefab.Create(tower.transform, tower.GetIncomePosition(), income);
				}
			}

			// Schedules the next shot ShootInterval later, plus jitter of up to half a second
			// either way.
			if (laneData.NextShootTime == -1) laneData.NextShootTime = this.dtime + tower.Type.ShootInterval + UnityEngine.Random.Range(-.5f, .5f);

			if (tower.isActiveAndEnabled && tower.Animator.isActiveAndEnabled) {
				Animator anim = tower.Animator;
				// Triggers the layer-1 Shoot animation in the window from 0.7s to 0.4s before the
				// shot, once per window.
				if (!anim.GetCurrentAnimatorStateInfo(1).IsName("Shoot") && this.dtime >= laneData.NextShootTime-.7f && this.dtime < laneData.NextShootTime-.4f) {
					anim.Play("Shoot", 1);
				}
			}
		}
	}
}
