using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;

namespace Zaltanix.Core.Analytics
{
    public class GameAnalyticsProvider : IAnalyticsProvider
    {
        public void SendEvent(IEvent analyticsEvent)
        {
            switch (analyticsEvent)
            {
                case DesignEvent design:
                    var fields = design.Parameters.ToDictionary(pair => pair.Key, pair => (object) pair.Value);
                    GameAnalytics.NewDesignEvent(ToEventId(design.Categories.Concat(new[] {design.EventName})), design.Value, fields);
                    break;
                case ResourceEvent resource:
                    var flow = resource.FlowType == ResourceEvent.EType.Sink ? GAResourceFlowType.Sink : GAResourceFlowType.Source;
                    GameAnalytics.NewResourceEvent(flow, resource.Currency, resource.Amount, resource.ItemType, resource.ItemId);
                    break;
                case ErrorEvent error:
                    GameAnalytics.NewErrorEvent(ToSeverity(error.Severity), error.Name + ": " + error.Message);
                    break;
                case TutorialCompletionEvent tutorial:
                    GameAnalytics.NewDesignEvent(ToEventId(new[] {"Tutorial", "Completed", tutorial.TutorialId}), 0f);
                    break;
                default:
                    UnityEngine.Debug.LogWarning("Analytics event not supported: " + analyticsEvent);
                    break;
            }
        }

        private static string ToEventId(IEnumerable<string> parts)
        {
            return string.Join(":", parts.Where(part => !string.IsNullOrEmpty(part)));
        }

        private static GAErrorSeverity ToSeverity(ErrorEvent.ESeverity severity)
        {
            switch (severity)
            {
                case ErrorEvent.ESeverity.DEBUG:
                    return GAErrorSeverity.Debug;
                case ErrorEvent.ESeverity.WARNING:
                    return GAErrorSeverity.Warning;
                case ErrorEvent.ESeverity.Error:
                    return GAErrorSeverity.Error;
                default:
                    return GAErrorSeverity.Critical;
            }
        }
    }
}
