// Stand-in for UnityEngine.Social: the static front of the active social platform (sign-in, scores, achievements).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Passes every call to Social.Active (PlayGamesPlatform.Instance unless set otherwise).</summary>
    public static class Social
    {
        private static ISocialPlatform active;

        /// <summary>The platform in use; PlayGamesPlatform.Activate sets it.</summary>
        public static ISocialPlatform Active
        {
            get { return active ?? (active = GooglePlayGames.PlayGamesPlatform.Instance); }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return Active.CreateLeaderboard();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
