using Com.Google.Android.Gms.Common.Api;
using System;
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    // Namespace:  com.google.android.gms.games.stats
    // Type: interface com.google.android.gms.games.stats.Stats
    // Java Doc: https://developers.google.com/android/reference/com/google/android/gms/games/stats/Stats
    // Fields:
    // Methods: [pendingResultMethod public PendingResult com.google.android.gms.games.stats.Stats.loadPlayerStats (GoogleApiClient arg0, boolean arg1)]
    // Ctors:
    // Access header
    // Class (ClassTypeBuilder), nested classes = true, package = com.google.android.gms.games.stats
    public interface Stats
    {
        /// <summary>
        /// Returns a pending result rather than the stats themselves. Its type argument is
        /// Stats_LoadPlayerStatsResultObject, not the Stats_LoadPlayerStatsResult interface
        /// declared below.
        /// </summary>
        PendingResult<Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }

    // Namespace:  com.google.android.gms.games.stats
    // Type: interface com.google.android.gms.games.stats.Stats$LoadPlayerStatsResult
    // Java Doc: https://developers.google.com/android/reference/com/google/android/gms/games/stats/Stats#LoadPlayerStatsResult
    // Fields:
    // Methods: [publicMethod public PlayerStats com.google.android.gms.games.stats.Stats$LoadPlayerStatsResult.getPlayerStats ()]
    // Ctors:
    // Access header
    //Java 1.5+ generic (interface, comparable, comparator)
    // Class (ClassTypeBuilder), nested classes = true, package = com.google.android.gms.games.stats
    public interface Stats_LoadPlayerStatsResult : Result
    {
        /// <summary>
        /// This inherits getStatus from Result, so check the status before reading player stats.
        /// </summary>
        PlayerStats getPlayerStats();
    }
}
