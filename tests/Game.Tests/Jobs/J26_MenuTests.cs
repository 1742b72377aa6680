/*
 * Drives the menu through a booted game's scripted command runner: it signs out and back in, opens
 * the achievement and leaderboard pages, the two social links and the store review, saves to the
 * cloud, then resumes. Each Run call returns the log and scene text that its commands printed, and
 * the assertions search that text.
 */
using Xunit;

namespace Jobs
{
    public class J26_MenuTests
    {
        [Fact]
        public void MenuButtonsLogOutAndInOpenThePlatformPagesLinksAndCloudThenResume()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                // The banner toggle is J33's.
                string o = run.Run("wait 3", "click BTN_Menu", "wait 1", "click BTN_Login", "click DLG_GenericConfirm/BTN_OK", "wait 1", "show");
                Assert.Contains("[gpg] signed out", o);
                Assert.Contains("BTN_Login/TXT_Login = \"Login\"", o);
                // A second click signs in again without a confirm dialog, and the label then reads
                // root instead of Login.
                Assert.Contains("BTN_Login/TXT_Login = \"root\"", run.Run("click BTN_Login", "wait 1", "show"));

                o = run.Run("click BTN_GPAchievements", "click BTN_Leaderboards", "click BTN_Facebook", "click BTN_Twitter", "click BTN_Review");
                Assert.Contains("[gpg] achievements:", o);
                Assert.Contains("[gpg] leaderboards:", o);
                Assert.Contains("[url] https://www.facebook.com/", o);
                Assert.Contains("[url] https://twitter.com/", o);
                Assert.Contains("android.net.Uri.parse(\"market://details?id=", o);

                Assert.Contains("\"Your game is saved to the cloud.\"", run.Run("click BTN_Cloud", "wait 1", "show"));
                // The Cloud button turns cloud saving on as well as showing the confirmation
                // message.
                Assert.True(run.Scene.Persistence.CloudSave.AllowSave);

                o = run.Run("click DLG_GenericMessage/BTN_OK", "click BTN_Resume", "wait 1", "show");
                Assert.DoesNotContain("UI/Menu/", o);
                Assert.Contains("HUD/BTN_Menu", o);
            }
        }
    }
}
