// Stand-in for UnityEngine.Application, Screen, Caching and SleepTimeout (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        public static string version { get; set; } = "1.0.0";

        public static string identifier { get; set; } = "com.zaltanix.zombies";

        public static string productName { get; set; } = "Zombies";

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static string persistentDataPath
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zombies"); }
        }

        public static string streamingAssetsPath
        {
            get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static bool runInBackground { get; set; }

        public static string lastOpenedUrl { get; private set; }

        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedUrl = url;
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;

        public static float dpi { get; set; } = 320f;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }
    }
}
