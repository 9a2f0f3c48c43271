// Stand-in for Google Play Games' BasicApi.ResponseStatus (named by the plugin files; unused).
namespace GooglePlayGames.BasicApi
{
    /// <summary>Outcome of a games service request.</summary>
    public enum ResponseStatus
    {
    }
}
