// Stand-in for Google Play Games' BasicApi.CommonStatusCodes (named by the plugin files; unused).
namespace GooglePlayGames.BasicApi
{
    /// <summary>Status of a games service call.</summary>
    public enum CommonStatusCodes
    {
    }
}
