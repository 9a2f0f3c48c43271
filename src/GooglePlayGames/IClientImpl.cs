using System;
using UnityEngine;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.BasicApi.Nearby;
using System.Linq;

namespace GooglePlayGames
{
    #region this part is from Native main game services
    /// <summary>
    /// Platform hooks for the client: configuration, player stats and token access.
    /// </summary>
    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration();
        /// <summary>
        /// Stats arrive through the callback together with a status code, not as a return value.
        /// apiClient is passed as a raw pointer.
        /// </summary>
        void GetPlayerStats(IntPtr apiClient,
            Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.PlayGamesLocalUser.PlayerStats> callback);
        TokenClient CreateTokenClient();
    }

    /// <summary>
    /// The callback receives a bool for the outcome; progress is given as a double.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress,
                                     Action<bool> callback);

    /// <summary>An interface for token-related operations</summary>
    internal interface TokenClient
    {
        /// <summary>Gets the email associated with this account. Requires the "email" scope to be set.</summary>
        string GetEmail();

        /// <summary>Gets the access token associated with this account.</summary>
        string GetAccessToken();

        /// <summary>Gets a server auth code.</summary>
        /// <param name="serverClientId">The web (server) client id.</param>
        string GetAuthorizationCode(string serverClientId);

        /// <summary>Gets an ID Token for the selected server client ID.</summary>
        /// <param name="serverClientId">The web (server) client id.</param>
        string GetIdToken(string serverClientId);
    }
    #endregion
}
