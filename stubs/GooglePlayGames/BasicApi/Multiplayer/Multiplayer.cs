// Stand-in for Google Play Games' BasicApi.Multiplayer Invitation and TurnBasedMatch (named by the plugin files; unused).
namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>A multiplayer invitation.</summary>
    public class Invitation
    {
    }

    /// <summary>A turn-based match.</summary>
    public class TurnBasedMatch
    {
    }
}
