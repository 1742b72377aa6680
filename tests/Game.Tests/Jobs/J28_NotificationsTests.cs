/*
 * Pausing schedules four reminder notifications and resuming cancels them; once the banner
 * notification toggle in Settings has been clicked, a pause schedules none.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs
{
    public class J28_NotificationsTests
    {
        [Fact]
        public void PauseSchedulesTheRemindersResumeClearsThemAndTheSettingTurnsThemOff()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                string paused = run.Run("pause");
                Assert.Equal(4, Regex.Matches(paused, @"NotificationScheduler\.schedule\(").Count);
                Assert.Matches(@"schedule\([^,]+, 0, 1641\d{5}, ", paused); // the first after 1.9 days
                Assert.DoesNotContain("cancelAll", paused);
                Assert.Contains("NotificationScheduler.cancelAll(", run.Run("resume"));

                // The setting starts on, as the first pause showed, so this single click switches
                // it off.
                run.Run("click BTN_Menu", "click BTN_Settings", "click TGL_BannerNotif", "click BTN_Close");
                Assert.DoesNotContain("schedule(", run.Run("pause"));
            }
        }
    }
}
