namespace GooglePlayGames.BasicApi
{
    /// <summary>Where to center leaderboard on.</summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Values start at 1, so an unset field holding 0 matches neither option.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2,
    }
}
