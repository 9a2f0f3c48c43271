namespace GooglePlayGames.BasicApi
{
    /// <summary>Timespan to restrict retrieving leaderboard to.</summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Numbering begins at 1; a default value of 0 names no time span.
        /// </summary>
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }
}
