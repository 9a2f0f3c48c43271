// Stand-in for Google Play services' com.google.android.gms.games.stats types PlayerStats and Stats_LoadPlayerStatsResultObject (named by src/Com; unused).
namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>A player's statistics.</summary>
    public class PlayerStats
    {
    }

    /// <summary>The result of loading a player's statistics.</summary>
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
