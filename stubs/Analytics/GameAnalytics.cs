// Stand-in for the GameAnalytics SDK (the analytics service is not reachable here): records the events it receives and logs them.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public enum GAErrorSeverity
    {
        Debug = 1,
        Warning = 3,
        Error = 4,
        Critical = 5
    }

    public static class GameAnalytics
    {
        public class Settings
        {
            public List<string> CustomDimensions01 = new List<string>();
        }

        public class RecordedEvent
        {
            public string Category;
            public string EventId;
            public float Value;
            public string Message;
            public IDictionary<string, object> Fields;

            public override string ToString()
            {
                return Category + " " + EventId + (Message != null ? " \"" + Message + "\"" : " " + Value);
            }
        }

        public static readonly List<RecordedEvent> Events = new List<RecordedEvent>();

        public static Settings SettingsGA { get; } = new Settings();

        public static string CustomDimension01 { get; private set; }

        public static void SetCustomDimension01(string dimension)
        {
            CustomDimension01 = dimension;
            UnityEngine.Debug.Log("[GameAnalytics] custom dimension 01 = " + dimension);
        }

        public static void NewDesignEvent(string eventName, float eventValue, IDictionary<string, object> customFields = null)
        {
            Record(new RecordedEvent {Category = "design", EventId = eventName, Value = eventValue, Fields = customFields ?? new Dictionary<string, object>()});
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record(new RecordedEvent {Category = "resource", EventId = flowType + ":" + currency + ":" + itemType + ":" + itemId, Value = amount, Fields = new Dictionary<string, object>()});
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Record(new RecordedEvent {Category = "error", EventId = severity.ToString(), Message = message, Fields = new Dictionary<string, object>()});
        }

        private static void Record(RecordedEvent recorded)
        {
            Events.Add(recorded);
            UnityEngine.Debug.Log("[GameAnalytics] " + recorded);
        }
    }
}
