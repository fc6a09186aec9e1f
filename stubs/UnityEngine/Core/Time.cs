// Stand-in for the Unity engine's Time: a fixed frame step (1/30 s) scaled by timeScale; the real clock
// only for realtimeSinceStartup.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;
        internal static double s_time;
        internal static double s_levelLoadTime;
        internal static double s_fixedAccumulator;
        internal static bool s_inFixedUpdate;
        private static float s_timeScale = 1f;
        /// <summary>
        /// The fixed step starts at the frame step of 1/30 s in this stub, while Unity's default
        /// fixed timestep is 0.02 s.
        /// </summary>
        private static float s_fixedDeltaTime = Step;
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return s_inFixedUpdate ? s_fixedDeltaTime : Step * s_timeScale; } }
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value > 0f ? value : s_fixedDeltaTime; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }

        internal static void Reset()
        {
            s_time = 0;
            s_levelLoadTime = 0;
            s_fixedAccumulator = 0;
            s_inFixedUpdate = false;
            s_timeScale = 1f;
            s_fixedDeltaTime = Step;
            frameCount = 0;
        }
    }
}
