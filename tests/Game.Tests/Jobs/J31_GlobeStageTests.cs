using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J31_GlobeStageTests
    {
        [Fact]
        public void TheMechWalksAndFiresAndItsExplosionsPushTheTowers()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SGlobe globe = (SGlobe)game.Earth.Stages[2];
                ETower tower = game.ForceSpawnTower(12); // the globe's first tower opens the stage and shows it
                run.Run("wait 1");
                Assert.Same(globe, game.Earth.Stage);
                MechLogic mech = globe.Mech; // from the additive OrcMech scene
                Assert.NotNull(mech);
                Assert.Same(globe.transform, mech.transform.parent);
                Assert.True(mech.Animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"));

                // The player puts the tower beside the left explosion point.
                Vector3 p0 = Camera.main.WorldToScreenPoint(tower.transform.position);
                Vector3 p1 = Camera.main.WorldToScreenPoint(globe.transform.TransformPoint(-1, 0, 0.5f));
                run.Run("drag " + (int)p0.x + " " + (int)p0.y + " " + (int)p1.x + " " + (int)p1.y + " 0.5", "wait 1");

                bool exploded = false;
                float maxSteer = 0;
                for (int frame = 0; frame < 150; frame++)
                {
                    run.Run("frames 1");
                    exploded |= globe.Terrain.Find("Explosion(Clone)") != null;
                    maxSteer = Mathf.Max(maxSteer, Mathf.Abs(tower.Animator.GetFloat("Steer")));
                }
                Assert.True(exploded, "the mech's missiles made no explosion");
                // A lone tower only sways (steer up to 3 x 0.05); more is an explosion's push.
                Assert.True(maxSteer > 0.2f, "no explosion pushed the tower: steer " + maxSteer);
            }
        }
    }
}
