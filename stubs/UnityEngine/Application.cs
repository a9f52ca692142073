// Stand-in for UnityEngine.Application, Screen, Caching and SleepTimeout (the Unity engine is not available outside Unity).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10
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

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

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

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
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
