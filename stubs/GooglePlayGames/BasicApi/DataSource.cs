// Stand-in for Google Play Games plugin for Unity (0.10): DataSource.

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where a request may read from.
    /// </summary>
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}
