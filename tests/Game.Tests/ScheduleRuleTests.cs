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
}
