using System;
using System.Text;
using Xunit;

public class ExploreTests
{
    [Fact]
    public void Explore()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            var g = run.Game;
            var sb = new StringBuilder();
            g.ForceSpawnTower(0); g.ForceSpawnTower(1);
            run.Run("wait 5");
            g.Technology.NotifyPurchased(g.Action.Tech_IdleCollect);
            sb.AppendLine("idle " + g.Technology.State.IdleCollectDuration + " est " + g.EstimateIncomePerSecond());
            foreach (int away in new[] { 600, 1800, 18000, 1800, 60, 0 })
            {
                float s0 = g.Resources[0].Amount; double t0 = g.dtime;
                g.UpdateTime = DateTime.UtcNow - TimeSpan.FromSeconds(away);
                string o = GameRunner.Capture(() => g.UpdateTimePassed(true));
                sb.AppendLine("away " + away + " gain " + (g.Resources[0].Amount - s0) + " dt " + (g.dtime - t0) + " | " + o);
                sb.AppendLine(run.Run("wait 3", "show"));
                run.Run("click BTN_Claim", "wait 2");
                sb.AppendLine("after claim " + (g.Resources[0].Amount - s0));
            }
            System.IO.File.WriteAllText("/tmp/t0/explore.txt", sb.ToString() + "\n-----\n" + run.Output);
        }
    }
}
