// Stand-in for Google Play Games' OurUtils namespace (imported by the plugin files; nothing in it is used).
namespace GooglePlayGames.OurUtils
{
    /// <summary>The plugin's helpers.</summary>
    public static class Misc
    {
    }
}
