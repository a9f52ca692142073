// Stand-in for Unity Test Tools' IntegrationTest (a Unity editor asset not available outside Unity): the first Pass or Fail of a test is its result.
using System;

public static class IntegrationTest
{
    public static bool Finished { get; private set; }

    public static bool Passed { get; private set; }

    public static string FailReason { get; private set; }

    public static void Reset()
    {
        Finished = false;
        Passed = false;
        FailReason = null;
    }

    public static void Pass()
    {
        if (Finished)
        {
            return;
        }
        Finished = true;
        Passed = true;
    }

    public static void Fail()
    {
        Fail("Test failed");
    }

    public static void Fail(string reason)
    {
        if (Finished)
        {
            return;
        }
        Finished = true;
        Passed = false;
        FailReason = reason;
        UnityEngine.Debug.LogError(reason);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTestAttribute : Attribute
    {
        public DynamicTestAttribute(string sceneName)
        {
            SceneName = sceneName;
        }

        public string SceneName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TimeoutAttribute : Attribute
    {
        public TimeoutAttribute(float seconds)
        {
            Seconds = seconds;
        }

        public float Seconds { get; private set; }
    }
}
