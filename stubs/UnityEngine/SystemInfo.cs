// Stand-in for UnityEngine's SystemInfo: a recent phone with plenty of memory.
namespace UnityEngine
{
    /// <summary>Device facts: 4 GB of memory and a recent Android version.</summary>
    public static class SystemInfo
    {
        public static int systemMemorySize => 4096;

        public static string operatingSystem => "Android OS 14 / API-34";
    }
}
