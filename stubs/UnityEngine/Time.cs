// Stand-in for UnityEngine.Time (Unity engine): a fixed 1/60 s frame clock, scaled by timeScale, so runs repeat exactly.
namespace UnityEngine
{
    /// <summary>Frame clock advanced by the frame loop; every frame lasts 1/60 s of unscaled time.</summary>
    public static class Time
    {
        private const float Frame = 1f / 60f;
        private static double s_time, s_unscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static float deltaTime => Frame * timeScale;

        public static float unscaledDeltaTime => Frame;

        public static float fixedDeltaTime => Frame * timeScale;

        public static float time => (float)s_time;

        public static float unscaledTime => (float)s_unscaledTime;

        public static float realtimeSinceStartup => (float)s_unscaledTime;

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            if (frameCount > 0)
            {
                s_time += deltaTime;
                s_unscaledTime += Frame;
            }
            frameCount++;
        }

        internal static void Reset()
        {
            s_time = s_unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
