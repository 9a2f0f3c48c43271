// Stand-in for Google Play Games' PlayGamesPlatform: a local games service keeping scores and achievements in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The games service as Social.Active. Sign-in succeeds at once as a local player; reported
    /// scores (best per leaderboard) and achievement progress are kept for the process; the
    /// leaderboard and achievements screens print what is kept.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        private static Action signOutCallback;

        private readonly PlayGamesLocalUser user;
        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();
        private string defaultLeaderboard;

        private PlayGamesPlatform()
        {
            user = new PlayGamesLocalUser(this);
        }

        /// <summary>The one platform.</summary>
        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        /// <summary>Makes the platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        /// <summary>Sets the one callback SignOut calls (a later one replaces it).</summary>
        public static void RegisterSignOutCallback(Action callback)
        {
            signOutCallback = callback;
        }

        /// <summary>The signed-in (or not) local player.</summary>
        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>The leaderboard ShowLeaderboardUI shows.</summary>
        public void SetDefaultLeaderboardForUI(string leaderboardId)
        {
            defaultLeaderboard = leaderboardId;
        }

        /// <summary>Signs the player out and calls the registered sign-out callback.</summary>
        public void SignOut()
        {
            if (!user.authenticated)
            {
                return;
            }

            user.SetAuthenticated(false);
            Debug.Log("[games] signed out");
            if (signOutCallback != null)
            {
                signOutCallback();
            }
        }

        /// <summary>Keeps the highest progress (percent) of the achievement; fails when signed out.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            var ok = user.authenticated;
            if (ok)
            {
                double kept;
                achievementProgress.TryGetValue(achievementID, out kept);
                achievementProgress[achievementID] = Math.Max(kept, progress);
            }

            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>Keeps the best score of the leaderboard; fails when signed out.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            var ok = user.authenticated;
            if (ok)
            {
                long kept;
                if (!bestScores.TryGetValue(board, out kept) || score > kept)
                {
                    bestScores[board] = score;
                }
            }

            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>Gives the achievements reported so far (none when signed out).</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var loaded = user.authenticated
                ? achievementProgress.Select(pair => (IAchievement)new PlayGamesAchievement(pair.Key, pair.Value)).ToArray()
                : new IAchievement[0];
            callback(loaded);
        }

        /// <summary>A leaderboard to load scores of.</summary>
        public ILeaderboard CreateLeaderboard()
        {
            return new PlayGamesLeaderboard(this);
        }

        /// <summary>Reports success when signed in; the kept score is the only one.</summary>
        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            callback(user.authenticated);
        }

        /// <summary>Prints the kept best score of the default leaderboard (of every one if none is set).</summary>
        public void ShowLeaderboardUI()
        {
            if (defaultLeaderboard == null)
            {
                Debug.Log("[games] leaderboards: " + Join(bestScores.Select(pair => pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture))));
                return;
            }

            long best;
            var shown = bestScores.TryGetValue(defaultLeaderboard, out best)
                ? user.userName + " " + best.ToString(CultureInfo.InvariantCulture)
                : "(no score)";
            Debug.Log("[games] leaderboard " + defaultLeaderboard + ": " + shown);
        }

        /// <summary>Prints the kept progress of every achievement.</summary>
        public void ShowAchievementsUI()
        {
            var shown = achievementProgress
                .Select(pair => pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture) + "%");
            Debug.Log("[games] achievements: " + Join(shown));
        }

        /// <summary>Signs the local player in at once (used by PlayGamesLocalUser).</summary>
        internal void Authenticate(Action<bool, string> callback)
        {
            if (!user.authenticated)
            {
                user.SetAuthenticated(true);
                Debug.Log("[games] signed in as " + user.userName);
            }

            callback(true, string.Empty);
        }

        private static string Join(IEnumerable<string> items)
        {
            var text = string.Join(" ", items);
            return text.Length == 0 ? "(none)" : text;
        }
    }

    /// <summary>An achievement with its kept progress; ReportProgress sends percentCompleted.</summary>
    internal class PlayGamesAchievement : IAchievement
    {
        internal PlayGamesAchievement(string id, double percentCompleted)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
        }

        public string id { get; set; }

        public double percentCompleted { get; set; }

        public void ReportProgress(Action<bool> callback)
        {
            Social.ReportProgress(id, percentCompleted, callback);
        }
    }

    /// <summary>A leaderboard handle: its id and time scope.</summary>
    internal class PlayGamesLeaderboard : ILeaderboard
    {
        private readonly PlayGamesPlatform platform;

        internal PlayGamesLeaderboard(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public string id { get; set; }

        public TimeScope timeScope { get; set; }

        public void LoadScores(Action<bool> callback)
        {
            platform.LoadScores(this, callback);
        }
    }
}
