// Stand-in for UnityEngine.SocialPlatforms: ISocialPlatform, ILocalUser, IAchievement, ILeaderboard and TimeScope.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A social platform: sign-in, scores and achievements.</summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void LoadAchievements(Action<IAchievement[]> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        ILeaderboard CreateLeaderboard();

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }

    /// <summary>The player on this device.</summary>
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    /// <summary>An achievement and the player's progress in it (percent).</summary>
    public interface IAchievement
    {
        string id { get; set; }

        double percentCompleted { get; set; }

        void ReportProgress(Action<bool> callback);
    }

    /// <summary>A leaderboard to load scores of.</summary>
    public interface ILeaderboard
    {
        string id { get; set; }

        TimeScope timeScope { get; set; }

        void LoadScores(Action<bool> callback);
    }

    /// <summary>The period of a leaderboard's scores.</summary>
    public enum TimeScope
    {
        AllTime,
    }
}
