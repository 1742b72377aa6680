using Xunit;

public class ScheduleRuleTests
{
    [Fact]
    public void EachShotTimeFallsInTheWindowThatEndsAtItAndNotInTheNext()
    {
        using (GameRunner run = GameRunner.BootPastTutorial())
        {
            ETower tower = run.Game.ForceSpawnTower(2);
            ScheduleManager schedule = run.Game.Earth.Stages[0].ScheduleManager;

            // A shot's time as GetAttackTime gives it and as the windows count it must agree, else a
            // frame between the two drops the shot (SchedDamageBased).
            for (int id = 1; id < 2000; id++)
                Assert.Equal(1, schedule.GetAttacksWithin(tower, schedule.GetAttackTime(tower, id - 1), schedule.GetAttackTime(tower, id)));
        }
    }

    [Fact]
    public void ALongStepPaysEachStagesIncomeInBulkTimesTheTechFactor()
    {
        using (GameRunner run = GameRunner.BootPastTutorial())
        {
            Game game = run.Game;
            ETower archer = game.ForceSpawnTower(6);
            game.ForceSpawnTower(0);
            game.ForceSpawnTower(12);
            run.Run("wait 2");
            game.Technology.State.StandardIncomeFactor = 2f;

            // Stage 0 pays its estimate for steps over 1 s, the boss stage each tower's income per
            // second for steps over 3 s, stage 1 each attack that falls within the step.
            for (int s = 0; s < 3; s++)
            {
                Stage stage = game.Earth.Stages[s];
                SimTime dt = new SimTime(game.World, SimTime.IncomeTypes.Deferred) { OldTime = stage.dtime, NewTime = stage.dtime + 10 };
                float income = s != 1 ? stage.ScheduleManager.EstimateIncomePerSecond() * 10
                    : stage.ScheduleManager.GetAttacksWithin(archer, dt.OldTime, dt.NewTime) * archer.Type.IncomePerShot.Amount;
                Assert.True(income > 0, "no income on stage " + s);
                stage.ScheduleManager.SimUpdate(ref dt);
                Assert.Equal(income * 2f, dt.DeferredIncomeStd.Amount, 2);
            }
        }
    }
}
