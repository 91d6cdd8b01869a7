// Stand-in for UnityEngine's Time (the Unity engine can't be had here): advanced by EngineLoop.Frame,
// a fixed step per frame (deterministic) or the real elapsed time when EngineLoop.UseRealTime is set.
namespace UnityEngine
{
    public static class Time
    {
        const float MaximumDeltaTime = 1f / 3f;
        static double scaled, real;

        public static float time => (float)scaled;
        public static float realtimeSinceStartup => (float)real;
        public static float deltaTime { get; private set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static double timeAsDouble => scaled;

        internal static void Reset(float step)
        {
            scaled = real = 0;
            frameCount = 0;
            timeScale = 1f;
            unscaledDeltaTime = deltaTime = step;
        }

        /// <summary>Ends a frame: time moves on by `step` (clamped, scaled), realtime by `elapsed`.</summary>
        internal static void Advance(float step, double elapsed)
        {
            if (step > MaximumDeltaTime) step = MaximumDeltaTime;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            scaled += deltaTime;
            real += elapsed;
            frameCount++;
        }
    }
}
