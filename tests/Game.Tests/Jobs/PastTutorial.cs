using System.Reflection;

namespace Jobs
{
    /// <summary>
    /// A game whose save says the tutorial is finished (tutorial id 200), made through the game's
    /// own save: a fresh boot, the coordinator's progress set, quit (saves), boot again (loads).
    /// </summary>
    static class PastTutorial
    {
        public static GameRunner Boot()
        {
            GameRunner run = GameRunner.Boot();
            typeof(Coordinator).GetField("tutorialId", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(run.Game.Coordinator, (short)Coordinator.TutorialFinishId);
            return run.Restart();
        }
    }
}
