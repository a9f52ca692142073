using System.Collections.Generic;

namespace Zaltanix.Core.Analytics
{
    public class DesignEvent : IEvent
    {
        public string EventName { get; }
        public IDictionary<string, string> Parameters { get; }
        public IList<string> Categories { get; }
        public float Value { get; }

        public DesignEvent(string eventName, IDictionary<string, string> parameters, IList<string> categories, float value = 0f)
        {
            EventName = eventName;
            Parameters = parameters ?? new Dictionary<string, string>();
            Categories = categories ?? new List<string>();
            Value = value;
        }
    }
}
