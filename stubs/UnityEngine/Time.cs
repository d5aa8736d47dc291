// Stand-in for Unity's Time (UnityEngine): a fixed step of 0.02 s per frame, scaled by timeScale, advanced by UnityPlayer.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f;
        internal static double timeD;
        internal static double unscaledD;

        public static float time => (float)timeD;

        public static float deltaTime { get; internal set; } = Step;

        /// <summary>
        /// Fixed in this stub; Unity measures the real time that has passed since the last frame.
        /// </summary>
        public static float unscaledDeltaTime => Step;

        public static float fixedDeltaTime { get; set; } = Step;

        public static float unscaledTime => (float)unscaledD;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = Step * timeScale;
            timeD += deltaTime;
            unscaledD += Step;
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledD = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = Step;
            deltaTime = Step;
        }
    }
}
