using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J31_GlobeStageTests
    {
        [Fact]
        public void TheMechWalksAndFiresAndItsExplosionsPushTheTowers()
        {
            using (GameRunner run = PastTutorial.Boot())
            {
                Game game = run.Game;
                SGlobe globe = (SGlobe)game.Earth.Stages[2];
                for (int i = 0; i < 3; i++)
                    game.ForceSpawnTower(12); // the globe's first towers open the stage and show it
                run.Run("wait 1");
                Assert.Same(globe, game.Earth.Stage);
                MechLogic mech = globe.Mech; // from the additive OrcMech scene
                Assert.NotNull(mech);
                Assert.Same(globe.transform, mech.transform.parent);
                Assert.True(mech.Animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"));

                int explosionFrames = 0, pushedFrames = 0;
                for (int frame = 0; frame < 150; frame++)
                {
                    run.Run("frames 1");
                    if (globe.Terrain.Find("Explosion(Clone)") != null) explosionFrames++;
                    foreach (ETower tower in globe.Towers)
                        if (globe.GetSplosionForceAt(tower.transform.position) != Vector3.zero) { pushedFrames++; break; }
                }
                Assert.True(explosionFrames > 0, "the mech's missiles made no explosion");
                Assert.True(pushedFrames > 0, "no explosion reached a tower");
            }
        }
    }
}
