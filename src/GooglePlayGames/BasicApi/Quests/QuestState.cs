/*
 * Quest states are numbered explicitly from Upcoming 1 to Failed 6, so default 0 names none.
 */
namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>State of a quest.</summary>
    public enum QuestState
    {
        Upcoming = 1,
        Open = 2,
        Accepted = 3,
        Completed = 4,
        Expired = 5,
        Failed = 6
    }
}
