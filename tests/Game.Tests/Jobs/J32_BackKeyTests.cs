/*
 * Checks the back key: it closes an open tab or dialog first, and only on the bare world does it
 * open or close the menu. Two presses in quick succession minimise the app through the Android
 * activity.
 */
using Xunit;

namespace Jobs
{
    public class J32_BackKeyTests
    {
        /// <summary>
        /// The menu title's path; its presence in the show output means the menu is open.
        /// </summary>
        const string Menu = "UI/Menu/Container/TXT_Title";

        [Fact]
        public void BackClosesTheOpenTabOrDialogOnTheWorldTogglesTheMenuAndTwiceQuicklyMinimises()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                run.Run("wait 3", "click BTN_Achievements", "wait 1");
                string shown = run.Run("back", "wait 1", "show");
                Assert.DoesNotContain("TAB_Achievements", shown);
                Assert.DoesNotContain(Menu, shown);

                run.Run("click BTN_Menu", "click BTN_GameStats", "wait 1");
                shown = run.Run("back", "wait 1", "show");
                Assert.DoesNotContain("DLG_Stats", shown);
                Assert.Contains(Menu, shown);

                // Three more presses on the world close, open and close the menu again.
                Assert.DoesNotContain(Menu, run.Run("back", "wait 1", "show"));
                Assert.Contains(Menu, run.Run("back", "wait 1", "show"));
                Assert.DoesNotContain(Menu, run.Run("back", "wait 1", "show"));

                string twice = run.Run("back", "back", "wait 1", "show");
                Assert.Contains("currentActivity.moveTaskToBack(true)", twice);
                Assert.DoesNotContain(Menu, twice);
            }
        }
    }
}
