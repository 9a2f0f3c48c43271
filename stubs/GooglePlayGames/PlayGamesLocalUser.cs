// Stand-in for Google Play Games' PlayGamesLocalUser: the local player, signed in at once.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>The local player of PlayGamesPlatform.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>True between a sign-in and a sign-out.</summary>
        public bool authenticated { get; private set; }

        /// <summary>The player's name.</summary>
        public string userName
        {
            get { return "Local Player"; }
        }

        /// <summary>Signs in; the callback gets true.</summary>
        public void Authenticate(Action<bool> callback)
        {
            platform.Authenticate((ok, error) => callback(ok));
        }

        internal void SetAuthenticated(bool value)
        {
            authenticated = value;
        }

        /// <summary>The player's stats (named by the plugin's client interface; never filled).</summary>
        public class PlayerStats
        {
        }
    }
}
