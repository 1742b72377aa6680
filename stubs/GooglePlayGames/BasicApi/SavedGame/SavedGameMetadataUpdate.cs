// Stand-in for Google Play Games plugin for Unity (0.10): SavedGameMetadataUpdate and its Builder.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// The metadata changes a commit applies; what was not set stays as it was.
    /// </summary>
    public struct SavedGameMetadataUpdate
    {
        private readonly bool descriptionUpdated;
        private readonly string newDescription;
        private readonly TimeSpan? newPlayedTime;

        private SavedGameMetadataUpdate(Builder builder)
        {
            descriptionUpdated = builder.DescriptionUpdated;
            newDescription = builder.NewDescription;
            newPlayedTime = builder.NewPlayedTime;
        }

        public bool IsDescriptionUpdated
        {
            get { return descriptionUpdated; }
        }

        public string UpdatedDescription
        {
            get { return newDescription; }
        }

        public bool IsPlayedTimeUpdated
        {
            get { return newPlayedTime.HasValue; }
        }

        public TimeSpan? UpdatedPlayedTime
        {
            get { return newPlayedTime; }
        }

        /// <summary>
        /// Collects the changes, then Build makes the update.
        /// </summary>
        public struct Builder
        {
            internal bool DescriptionUpdated;
            internal string NewDescription;
            internal TimeSpan? NewPlayedTime;

            public Builder WithUpdatedDescription(string description)
            {
                NewDescription = description;
                DescriptionUpdated = true;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                NewPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(this);
            }
        }
    }
}
