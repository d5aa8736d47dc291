// Stand-in for Unity's Time (UnityEngine): a fixed step of 0.02 s per frame, scaled by timeScale, advanced by UnityPlayer.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f;
        internal static double timeD;
        internal static double unscaledD;
        private static double levelLoadTime;

        public static float time => (float)timeD;

        public static float deltaTime { get; internal set; } = Step;

        public static float unscaledDeltaTime => Step;

        public static float fixedDeltaTime { get; set; } = Step;

        public static float unscaledTime => (float)unscaledD;

        // Simulated, like every other clock here, so that runs are repeatable.
        public static float realtimeSinceStartup => (float)unscaledD;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        public static float timeSinceLevelLoad => (float)(timeD - levelLoadTime);

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = Step * timeScale;
            timeD += deltaTime;
            unscaledD += Step;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = timeD;
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledD = 0;
            levelLoadTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = Step;
            deltaTime = Step;
        }
    }
}
