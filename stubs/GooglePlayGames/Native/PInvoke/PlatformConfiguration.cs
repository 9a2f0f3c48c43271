// Stand-in for Google Play Games' Native.PInvoke.PlatformConfiguration (named by the plugin files; unused).
namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>The native client's platform configuration.</summary>
    public class PlatformConfiguration
    {
    }
}
