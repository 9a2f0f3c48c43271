namespace GooglePlayGames.BasicApi
{
    /// <summary>Where to load data from.</summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from the cache, then try to refresh from the network if the
        /// age of the cached data is older than the staleness threshold and
        /// a network connection is present.  This is the fastest and most
        /// battery efficient of the two options, but can provide older data.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Only read from the network, and return a failure if a
        /// network connection is not present.  If you require the latest
        /// data and can't wait for a cache refresh this is the option
        /// to use.
        /// </summary>
        ReadNetworkOnly = 1,
    }
}
