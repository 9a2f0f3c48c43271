// Stand-in for UnityEngine's Input and KeyCode: key presses the host sends.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keys the game asks about.</summary>
    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>A key sent by EngineHost.KeyDown reads as pressed during the next frame only.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            pending.Clear();
            down.Clear();
        }
    }
}
