namespace GooglePlayGames.BasicApi
{
    /// <summary>Leaderboard collection to look at.</summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// No member has value 0, so a default LeaderboardCollection is not a named collection.
        /// </summary>
        Public = 1,
        Social = 2
    }
}
