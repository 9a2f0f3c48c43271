namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>State of moving through a milestone.</summary>
    public enum MilestoneState
    {
        /// <summary>
        /// This starts at 1, and the values follow a milestone's progression up to Claimed.
        /// </summary>
        NotStarted = 1,
        NotCompleted = 2,
        CompletedNotClaimed = 3,
        Claimed = 4
    }
}
