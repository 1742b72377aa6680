namespace Jobs
{
    /// <summary>To go once its callers use GameRunner.BootPastTutorial() directly.</summary>
    static class PastTutorial
    {
        public static GameRunner Boot()
        {
            return GameRunner.BootPastTutorial();
        }
    }
}
