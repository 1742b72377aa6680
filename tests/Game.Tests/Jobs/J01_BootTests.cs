/*
 * Boots a fresh game, then matches the UI texts that the "show" command prints: on boot, the
 * welcome and the top bar; three seconds of "wait" later, the welcome is gone and the tutorial's
 * first speech is shown.
 */
using UnityEngine.SceneManagement;
using Xunit;

namespace Jobs
{
    public class J01_BootTests
    {
        [Fact]
        public void SplashLoadsTheMainSceneWhichWelcomesAFreshGameAndStartsTheTutorial()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                // Boot returns once the main scene is up and the splash scene has unloaded itself.
                Assert.True(SceneManager.GetSceneByBuildIndex(1).isLoaded);
                string shown = run.Run("show");
                Assert.DoesNotContain("SplashCanvas", shown);
                Assert.Contains("Sequence_Welcome/TXT_Welcome = \"Welcome\"", shown);
                Assert.Contains("HUD/TXT_StageName = \"Stage0\"", shown);
                Assert.Contains("TopBar/TXT_Scraps = \"Scraps 1k\"", shown);
                Assert.Contains("TopBar/TXT_Gems = \"Gems 0\"", shown);
                // Only the label is matched here, so any souls count passes.
                Assert.Contains("TopBar/TXT_Souls = \"Souls", shown);
                // The tutorial log is printed during the boot, before any command, so it is found
                // in run.Output and not in shown.
                Assert.Contains("[log] Starting tutorial at 0", run.Output);

                // The welcome closes and the tutorial's first speech begins.
                shown = run.Run("wait 3", "show");
                Assert.DoesNotContain("Sequence_Welcome", shown);
                Assert.Contains("Speech/TextBox/Text = \"Welcome, commander!", shown);
            }
        }
    }
}
