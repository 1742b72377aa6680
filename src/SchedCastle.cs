/*
 * Pays the castle stage's income once per attack, using a random phase picked on the first update
 * and counting attack boundaries crossed between the step's old and new time. E.g. interval 4 and
 * phase 1, stepping from 4.5 to 9.2, give floor(3.5/4)=0 and floor(8.2/4)=2, so two attacks are
 * paid.
 */
using UnityEngine;

public class SchedCastle : ScheduleManager {
	public new SCastle Stage => base.Stage as SCastle;

	private float attackPhase = -1;

	public override float EstimateIncomePerSecond() {
		return Stage.GetIncomePerAttack().Amount / Stage.AttackInterval;
	}

	public override void SimUpdate(ref SimTime dt) {
		Game game = Singleton<Game>.Instance;
		ECastle castle = this.Stage.Castle;
		if (attackPhase == -1) attackPhase = Random.Range(0f, Stage.AttackInterval);
		int atk0 = Mathf.FloorToInt((float)(dt.OldTime - attackPhase) / Stage.AttackInterval);
		int atk1 = Mathf.FloorToInt((float)(dt.NewTime - attackPhase) / Stage.AttackInterval);
		if (atk1 > atk0) {
			ResourceSet coins = Stage.GetIncomePerAttack() * game.Technology.State.StandardIncomeFactor;
			dt.Deliver(coins * (atk1 - atk0), Singleton<Game>.Instance);
			
			if (castle != null && castle.isActiveAndEnabled && this.IncomePrefab != null) {
				this.IncomePrefab.Create(this.transform, castle.IncomePivot.TransformPoint(0, .1f, .05f), coins);
			}
		}
		
		base.SimUpdate(ref dt);
	}
}
