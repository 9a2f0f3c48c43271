// Stand-in for Google Play Games' BasicApi.Nearby.EndpointDetails (named by the plugin files; unused).
namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>A discovered nearby endpoint.</summary>
    public struct EndpointDetails
    {
    }
}
