/*
 * Checks achievements, starting from a star counter of 0 of 12. One merge of two level 0 towers
 * completes the first Merger step, shows the popup bar and adds a star. In the achievements tab
 * the merge entry is claimed for one gem, after which it moves on to its next goal. The last step
 * checks that the progress is reported to the platform.
 */
using Xunit;

namespace Jobs
{
    public class J17_AchievementsTests
    {
        [Fact]
        public void AMergeReachesTheMergerLevelWhichPopsUpIsClaimedOnceInTheTabAndReachesThePlatform()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SSlotted stage = (SSlotted)game.Earth.Stages[0];
                System.Func<ETower, string> at = t => stage.GetSlotForEntity(t).name + "/Pivot/" + t.name;
                Assert.Contains("BTN_Achievements/TXT_Stars = \"0/12\"", run.Run("tapat Crate(Clone)", "show"));

                ETower a = game.ForceSpawnTower(0), b = game.ForceSpawnTower(0);
                string shown = run.Run("wait 1", "dragto " + at(a) + " " + at(b), "wait 5", "show");
                Assert.Contains("AchievementBar/TXT_Title = \"Merger\"", shown);
                Assert.Contains("AchievementBar/TXT_Description = \"Merge 1 towers\"", shown);
                Assert.Contains("BTN_Achievements/TXT_Stars = \"1/12\"", shown);

                shown = run.Run("click BTN_Achievements", "wait 1", "show");
                Assert.Contains("Ach_Merges(Clone)/TXT_Description = \"Merge 1 towers\"", shown);
                Assert.Contains("Ach_Crates(Clone)/TXT_Percent = \"33%\"", shown); // 1 of the first 3 crates
                float gems = game.Resources[1].Amount;
                // The claim is clicked twice; the single gem gained shows the second click paid
                // nothing, since the entry had moved on to 25 merges.
                shown = run.Run("click Ach_Merges(Clone)/BTN_Claim", "wait 2", "click Ach_Merges(Clone)/BTN_Claim", "wait 2", "show");
                Assert.Equal(gems + 1, game.Resources[1].Amount);
                Assert.Contains("Ach_Merges(Clone)/TXT_Description = \"Merge 25 towers\"", shown);

                // The runner's output shows the platform report as the achievement id with its
                // percent.
                Assert.Contains("ACHIEVEMENT_MERGES_ID 33%", run.Run("click BTN_PlayAchievements", "wait 1"));
            }
        }
    }
}
