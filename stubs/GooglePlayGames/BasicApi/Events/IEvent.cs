// Stand-in for Google Play Games' BasicApi.Events.IEvent (named by the plugin files; unused).
namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>A games service event.</summary>
    public interface IEvent
    {
    }
}
