// Stand-in for UnityEngine's Time: simulated frame time (the sum of the host's frame steps, never the wall clock).
namespace UnityEngine
{
    /// <summary>Frame and total times; deltaTime is the frame step times timeScale (the fixed step inside FixedUpdate).</summary>
    public static class Time
    {
        internal static double timeValue;
        internal static double unscaledTimeValue;
        internal static float frameDelta;
        internal static float frameUnscaledDelta;
        internal static bool inFixedStep;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;

        public static float unscaledDeltaTime => frameUnscaledDelta;

        public static float time => (float)timeValue;

        public static float unscaledTime => (float)unscaledTimeValue;

        public static float realtimeSinceStartup => (float)unscaledTimeValue;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        /// <summary>Starts a frame of dt unscaled seconds.</summary>
        internal static void Advance(float dt)
        {
            frameUnscaledDelta = dt;
            frameDelta = dt * timeScale;
            unscaledTimeValue += dt;
            timeValue += frameDelta;
        }

        internal static void Reset()
        {
            timeValue = 0;
            unscaledTimeValue = 0;
            frameDelta = 0f;
            frameUnscaledDelta = 0f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
