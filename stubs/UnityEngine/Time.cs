// Stand-in for UnityEngine's Time: frame clocks advanced by the stand-in's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, timeSinceLevelLoadD;
        static float m_TimeScale = 1f;

        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get { return (float)timeSinceLevelLoadD; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; }
        public static float timeScale
        {
            get { return m_TimeScale; }
            set { m_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            // The frame time is used as given, with no cap, unlike Unity, which limits deltaTime
            // to Time.maximumDeltaTime.
            deltaTime = frameTime * m_TimeScale;
            unscaledTimeD += frameTime;
            timeD += deltaTime;
            timeSinceLevelLoadD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = timeSinceLevelLoadD = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            m_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        static Time() { Reset(); }
    }
}
