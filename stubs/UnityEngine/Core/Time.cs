// Stand-in for UnityEngine's Time (the Unity engine can't be had here): advanced by EngineLoop.Frame,
// a fixed step per frame (deterministic) or the real elapsed time when EngineLoop.UseRealTime is set.
namespace UnityEngine
{
    public static class Time
    {
        static double scaled, unscaled, real, levelLoad;

        public static float time => (float)scaled;
        public static double timeAsDouble => scaled;
        public static float unscaledTime => (float)unscaled;
        public static double unscaledTimeAsDouble => unscaled;
        public static float realtimeSinceStartup => (float)real;
        public static double realtimeSinceStartupAsDouble => real;
        public static float timeSinceLevelLoad => (float)(scaled - levelLoad);
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset(float step)
        {
            scaled = unscaled = real = levelLoad = 0;
            frameCount = 0;
            timeScale = 1f;
            unscaledDeltaTime = deltaTime = step;
        }

        internal static void MarkLevelLoad() => levelLoad = scaled;

        /// <summary>Ends a frame: time moves on by `step` (clamped, scaled), realtime by `elapsed`.</summary>
        internal static void Advance(float step, double elapsed)
        {
            if (step > maximumDeltaTime) step = maximumDeltaTime;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            scaled += deltaTime;
            unscaled += step;
            real += elapsed;
            frameCount++;
        }
    }
}
