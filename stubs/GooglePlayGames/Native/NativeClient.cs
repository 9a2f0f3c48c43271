// Stand-in for Google Play Games' Native namespace (imported by the plugin files; nothing in it is used).
namespace GooglePlayGames.Native
{
    /// <summary>The native games client.</summary>
    public class NativeClient
    {
    }
}
