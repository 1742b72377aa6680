using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J22_BonusBirdsTests
    {
        [Fact]
        public void ABirdFliesByAndTappingItDropsABagOfScrapsOrGems()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                Phoenix bird = null;
                for (int i = 0; i < 21 && bird == null; i++) // one comes every 10 to 20 s
                {
                    run.Run("wait 1");
                    bird = Object.FindObjectOfType<Phoenix>();
                }
                Assert.NotNull(bird);
                Vector3 from = bird.transform.position;
                for (int i = 0; i < 90 && Camera.main.WorldToScreenPoint(bird.transform.position).x < 200; i++)
                    run.Run("frames 1"); // flying in from the left
                Assert.True(bird.transform.position.x > from.x);
                Assert.Contains("world  Earth/Stage0/" + bird.name + " @", run.Run("show"));

                float scraps = game.Resources[0].Amount, gems = game.Resources[1].Amount;
                run.Run("tapat " + bird.name, "wait 2");

                Assert.True(bird == null); // the bag dropped and the bird is gone
                // A quarter of the bags hold gems, the rest at least 1000 scraps (x the bird's bonus).
                Assert.True(game.Resources[1].Amount >= gems + 1 || game.Resources[0].Amount >= scraps + 1000,
                    "scraps " + scraps + " -> " + game.Resources[0].Amount + ", gems " + gems + " -> " + game.Resources[1].Amount);
            }
        }

        [Fact]
        public void BirdsSpawnedWhileTheNextStageIsStillAsleepFlyToTheirPathsEndAndAreRemoved()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                run.Scene.Settings.SetPowerSave(false); // else the idle game sleeps 16 ms a frame (Scene.LateUpdate)
                run.Game.ForceSpawnTower(6); // stage 1 opens and shows
                PhoenixManager birds = Object.FindObjectOfType<PhoenixManager>();
                birds.SpawnIntervalMin = birds.SpawnIntervalMax = 0; // after the next bird, one every frame
                for (int i = 0; i < 630 && Object.FindObjectOfType<Phoenix>() == null; i++)
                    run.Run("frames 1");
                run.Run("click BTN_StagePrev");
                Assert.False(run.Game.World.Stage.gameObject.activeInHierarchy);
                run.Run("frames 1");
                birds.SpawnIntervalMin = birds.SpawnIntervalMax = 1000;

                string o = run.Run("wait 60");
                Assert.DoesNotContain("[exception]", o);
                Assert.Empty(Object.FindObjectsOfType<Phoenix>()); // all flew off and were destroyed
            }
        }
    }
}
