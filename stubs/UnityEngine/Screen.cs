// Stand-in for UnityEngine's Screen and SleepTimeout: a 1080 x 1920 portrait phone screen.
namespace UnityEngine
{
    /// <summary>Values for Screen.sleepTimeout.</summary>
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The screen size in pixels and the sleep setting.</summary>
    public static class Screen
    {
        public static int width => 1080;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
