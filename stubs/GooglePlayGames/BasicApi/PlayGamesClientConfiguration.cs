// Stand-in for Google Play Games plugin for Unity (0.10): PlayGamesClientConfiguration and its Builder.

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The settings the platform is initialised with.
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
        private readonly bool enableSavedGames;

        private PlayGamesClientConfiguration(Builder builder)
        {
            enableSavedGames = builder.HasEnabledSavedGames;
        }

        public bool EnableSavedGames
        {
            get { return enableSavedGames; }
        }

        /// <summary>
        /// Collects the settings, then Build makes the configuration.
        /// </summary>
        public class Builder
        {
            internal bool HasEnabledSavedGames;

            public Builder EnableSavedGames()
            {
                HasEnabledSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
