// Stand-in for UnityEngine.Time (the Unity engine is not available outside Unity): advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedTime
        {
            get { return time; }
        }

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        public static float timeScale { get; set; } = 1f;

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static int frameCount { get; private set; }

        internal static float levelLoadTime;

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            realtimeSinceStartup += unscaled;
            deltaTime = unscaled * timeScale;
            time += deltaTime;
        }

        internal static void Sleep(float seconds)
        {
            realtimeSinceStartup += seconds;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            levelLoadTime = 0f;
        }
    }
}
