/*
 * Checks how a cloud save is resolved when the cloud copy and this install's save differ. The
 * Conflict helper turns cloud saving off in Settings and changes scraps while it is off, so the
 * local save moves away from the cloud copy. Turning cloud saving back on then brings up the
 * conflict dialog. The test picks the local game once and the cloud game once; picking the cloud
 * game reloads, which shows as the tutorial log line.
 */
using Xunit;

namespace Jobs
{
    public class J27_CloudSaveTests
    {
        /// <summary>Settings' cloud toggle off (this install forks), scraps changed and saved locally, toggle on again.</summary>
        static string Conflict(GameRunner run, float scraps)
        {
            run.Run("click BTN_Menu", "click BTN_Settings", "wait 1", "click BTN_CloudSave", "wait 1");
            Assert.False(run.Scene.Persistence.CloudSave.AllowSave);
            run.Game.Resources[0].Amount = scraps;
            return run.Run("pause", "resume", "click BTN_CloudSave", "wait 1", "show");
        }

        [Fact]
        public void ADifferingCloudSaveOpensTheConflictDialogAndTheChoiceIsKeptOrLoaded()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                Assert.Contains("\"Your game is saved to the cloud.\"", run.Run("wait 3", "click BTN_Menu", "click BTN_Cloud", "wait 1", "show"));
                run.Game.Resources[0].Amount = 5000;
                // With cloud saving on, this pause and resume push 5000 scraps to the cloud, so
                // the first conflict compares 5k there with 7k here.
                run.Run("click BTN_OK", "click BTN_Resume", "pause", "resume", "wait 1");

                string shown = Conflict(run, 7000);
                Assert.Contains("DLG_CloudConflict/TXT_Cloud = \"Cloud: StandIn Phone", shown);
                Assert.Contains("5k scraps", shown);
                Assert.Contains("7k scraps", shown);
                run.Run("click BTN_UseLocal", "wait 1");
                Assert.True(run.Scene.Persistence.CloudSave.AllowSave);
                Assert.Equal(7000f, run.Game.Resources[0].Amount);

                // The kept local game went to the cloud: the next conflict offers it; loading it restarts.
                shown = Conflict(run, 9000);
                Assert.Contains("DLG_CloudConflict/TXT_Cloud = \"Cloud: StandIn Phone", shown);
                Assert.Contains("7k scraps", shown);
                string o = run.Run("click BTN_UseCloud", "wait 3", "show");
                Assert.Contains("[log] Starting tutorial", o);
                Assert.DoesNotContain("DLG_CloudConflict", o);
                // The range allows for scraps earned during the three-second wait after the
                // 7000-scrap cloud game loads.
                Assert.InRange(run.Game.Resources[0].Amount, 7000f, 7100f);
                Assert.True(run.Scene.Persistence.CloudSave.AllowSave);
            }
        }
    }
}
