/*
 * Checks the settings dialog: the sliders set the mixer volumes, and the toggles change screen
 * shake, the banner and power save. Cloud save is turned on and off, and after Restart every value
 * comes back from the save. Reset then starts a fresh game with the tutorial and no towers. The
 * second test resets twice after visiting stages 2 and 3, checking their scenes and objects load
 * each time. Mixer fails the test if the named parameter is not exposed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Jobs
{
    public class J24_SettingsTests
    {
        /// <summary>
        /// Command strings reused in the Run calls below.
        /// </summary>
        const string Open = "click BTN_Menu", Settings = "click BTN_Settings";

        static float Mixer(GameRunner run, string name)
        {
            float db;
            Assert.True(run.Scene.Settings.MasterMixer.GetFloat(name, out db));
            return db;
        }

        [Fact]
        public void SettingsChangeVolumesShakeBannerPowerAndCloudKeepThemAndResetStartsAFreshGame()
        {
            GameRunner run = GameRunner.Boot();
            try
            {
                run.Run("wait 3", Open, Settings, "wait 1", "set SLD_MusicVolume 0.5", "set SLD_SoundVolume 0");
                // Slider 0.5 gives -10 dB on the mixer, and 0 gives -80 dB.
                Assert.Equal(-10f, Mixer(run, "musicVol"), 3);
                Assert.Equal(-80f, Mixer(run, "soundVol"), 3);
                // Each toggle flips its current state: the banner turns on, while shake and power
                // save turn off.
                string o = run.Run("click TGL_ScreenShake", "click TGL_BannerAds", "click TGL_Power", "wait 1");
                Assert.Contains("[ads] banner shown", o);
                Assert.True(run.Scene.AdvertManager.BannerVisible);
                Assert.False(run.Scene.Settings.GetScreenShake());
                Assert.False(run.Scene.Settings.GetPowerSave());
                // Turning cloud save on goes through a confirm, and the dialog is then reopened to
                // read the toggle.
                Assert.Contains("TGL_Cloud = on", run.Run("click BTN_CloudSave", "wait 1", "click BTN_OK", Settings, "wait 1", "show"));
                // A second click turns it off and logs the reason.
                Assert.Contains("Cloud save off: User selection.", run.Run("click BTN_CloudSave", "wait 1"));

                run = run.Restart();
                string shown = run.Run("wait 3", Open, Settings, "wait 1", "show");
                Assert.Contains("SLD_MusicVolume = 0.5", shown);
                // Carriage returns are stripped so the newline after 0 tells it apart from values
                // such as 0.5.
                Assert.Contains("SLD_SoundVolume = 0\n", shown.Replace("\r", ""));
                Assert.Contains("TGL_ScreenShake = off", shown);
                Assert.Contains("TGL_BannerAds = on", shown);
                Assert.Contains("TGL_Power = off", shown);
                Assert.Contains("TGL_Cloud = off", shown);
                Assert.Equal(-10f, Mixer(run, "musicVol"), 3);

                // Reset: the splash loads a fresh game (no tower, the tutorial from its start).
                run.Run("click BTN_Close", "click BTN_Resume", "wait 1", "click Speech", "wait 1", "tapat Crate(Clone)", "wait 2");
                Assert.Single(run.Game.Earth.Stages[0].Towers);
                o = run.Run(Open, Settings, "wait 1", "click BTN_Reset", "wait 3", "show");
                Assert.Contains("[log] Starting tutorial at 0", o);
                // The fresh game starts with 1k scraps.
                Assert.Contains("TopBar/TXT_Scraps = \"Scraps 1k\"", o);
                Assert.DoesNotContain("Tower1(Clone)", o);
                Assert.Empty(run.Game.Earth.Stages[0].Towers);
            }
            finally
            {
                run.Dispose();
            }
        }

        [Fact]
        public void AfterAResetTheGlobeAndCastleStagesLoadTheirScenesAgain()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                // Two passes, so the second checks the scenes load again after a reset.
                for (int reset = 0; reset < 2; reset++)
                {
                    WEarth earth = run.Game.Earth;
                    earth.SetActiveStageId(2);
                    run.Run("frames 3");
                    earth.SetActiveStageId(3);
                    run.Run("frames 3");
                    // The scene named by SR_OrcMech is loaded, and both stages hold their objects.
                    Assert.True(SceneManager.GetSceneByName(SR_OrcMech.SceneName).isLoaded);
                    Assert.NotNull(((SGlobe)earth.Stages[2]).Mech);
                    Assert.NotNull(((SCastle)earth.Stages[3]).Castle);
                    run.Run("wait 3", Open, Settings, "click BTN_Reset", "wait 2");
                }
            }
        }
    }
}
