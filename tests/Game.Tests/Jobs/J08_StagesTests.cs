/*
 * Drives the running game through scripted input to check that the stage-change buttons and
 * vertical drags move the earth between stages 0 and 1. While the move is under way, StageIdF
 * passes through fractions and the transition object is active. Once the move settles, StageIdF is
 * a whole number and the transition is hidden.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J08_StagesTests
    {
        [Fact]
        public void PrevNextButtonsAndAVerticalSwipeChangeStageThroughTheStageTransition()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                WEarth earth = run.Game.Earth;
                run.Game.ForceSpawnTower(6); // the first tower of stage 1 opens it and shows it
                run.Run("wait 2");
                Assert.Equal(1, earth.StageId);

                // After only four frames, StageId already reads 0 while the move is still running.
                run.Run("click BTN_StagePrev", "frames 4");
                Assert.Equal(0, earth.StageId);
                Assert.InRange(earth.StageIdF, 0.01f, 0.99f); // passing through the transition
                Assert.True(earth.StageTransition.Transitions[0].gameObject.activeSelf);
                string shown = run.Run("wait 1", "show");
                Assert.Contains("HUD/TXT_StageName = \"Stage0\"", shown);
                Assert.Contains("world  Earth/Stage0/", shown);
                // A further second lets the move settle, so the fraction is exactly 0 and the
                // transition object is switched off again.
                Assert.Equal(0f, earth.StageIdF);
                Assert.False(earth.StageTransition.Transitions[0].gameObject.activeSelf);

                run.Run("click BTN_StageNext", "wait 1");
                Assert.Equal(1f, earth.StageIdF);

                // A quick flick up the screen goes back a stage, one down the screen goes on.
                run.Run("drag 540 500 540 1300 0.2", "wait 1");
                Assert.Equal(0f, earth.StageIdF);
                // The reverse drag, 1300 to 500 in 0.2 s, goes on to stage 1, and the stage name
                // text follows.
                run.Run("drag 540 1300 540 500 0.2", "wait 1");
                Assert.Equal(1f, earth.StageIdF);
                Assert.Contains("HUD/TXT_StageName = \"Stage1\"", run.Run("show"));
            }
        }
    }
}
