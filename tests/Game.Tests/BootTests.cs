using Xunit;

public class BootTests
{
    [Fact]
    public void BootingTwiceInOneProcessGivesAFreshGameEachTime()
    {
        string first = null;
        for (int i = 0; i < 3; i++)
        {
            using (GameRunner run = GameRunner.Boot())
            {
                string shown = run.Run("wait 2", "show", "wait 20", "click Speech", "wait 3", "show", "click Speech", "wait 5", "show", "wait 30", "show");
                System.IO.File.WriteAllText("/tmp/t0/out" + i + ".txt", run.Output);
                if (first == null) first = shown; else Assert.Equal(first, shown);
                run.Game.Resources[0].Amount = 5;
                run.Run("tapat Crate(Clone)", "click BTN_Menu", "wait 3", "pause", "resume", "back", "wait 10");
            }
        }
    }
}
