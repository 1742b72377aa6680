/*
 * Enters the DVLMD code in the offers tab, which turns developer mode on and loads its panel
 * scene, then uses the panel's buttons: resources, a tower spawn and the fast-forward toggle. It
 * ends by switching fast-forward off and closing the panel, which turns developer mode off.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J30_DeveloperPanelTests
    {
        [Fact]
        public void TheDvlmdCodeOpensThePanelWhichGivesResourcesSpawnsATowerFastForwardsAndCloses()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                string shown = run.Run("click BTN_Offers", "wait 1", "set INPUT_Code DVLMD", "wait 2", "click TAB_Offers/BTN_Close", "wait 1", "show");
                Assert.True(run.Scene.Settings.GetDeveloperMode());
                Assert.True(SceneManager_IsLoaded(SR_DVLMode.SceneName));
                Assert.Contains("UIGame/DVLMD/BTN_Scraps", shown);
                Assert.Contains("UIGame/DVLMD/TGL_FFwd = off", shown);

                float souls = game.Resources[2].Amount;
                // Souls must start between 0.5 and 99 so that the later check sees the top-up to
                // 100.
                Assert.InRange(souls, 0.5f, 99f);
                run.Run("click BTN_Scraps", "click BTN_Gems", "click BTN_Souls");
                Assert.Equal(1000f + 500f, game.Resources[0].Amount, 0); // at or above 1000: half again
                Assert.Equal(10f, game.Resources[1].Amount);              // below 10: topped up to 10
                Assert.Equal(100f, game.Resources[2].Amount, 3);          // below 100: topped up to 100
                run.Run("click BTN_Tower", "wait 1");
                Assert.Contains(game.Earth.Stages[0].Towers, t => t.Type.TowerId == 0);

                float time = Time.time;
                run.Run("click TGL_FFwd", "wait 1");
                Assert.Equal(10f, Time.timeScale);
                // At a time scale of 10, one waited second moves game time by about ten; the range
                // leaves room for a frame either side.
                Assert.InRange(Time.time - time, 9.9f, 10.5f);

                shown = run.Run("click TGL_FFwd", "click BTN_Close", "wait 1", "show");
                Assert.Equal(1f, Time.timeScale);
                Assert.False(run.Scene.Settings.GetDeveloperMode());
                Assert.DoesNotContain("DVLMD", shown);
            }
        }

        static bool SceneManager_IsLoaded(string name)
        {
            // Looks the scene up by name and reports whether it is loaded.
            return UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded;
        }
    }
}
