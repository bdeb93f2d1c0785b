// Stand-in for the Flurry Analytics plug-in's service: logs each call.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public class Flurry : MonoSingleton<Flurry>, IAnalytics
    {
        private static string Format(Dictionary<string, string> parameters) =>
            parameters == null ? string.Empty : " " + string.Join(", ", parameters);

        public void SetLogLevel(LogLevel level) => Debug.Log("[Flurry stand-in] SetLogLevel " + level);

        public void StartSession(string iOSApiKey, string androidApiKey) => Debug.Log("[Flurry stand-in] StartSession");

        public EventRecordStatus LogEvent(string eventName) => LogEvent(eventName, null);

        public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("[Flurry stand-in] LogEvent " + eventName + Format(parameters));
            // Always answers Recorded here, whereas the Flurry SDK can also report that an event
            // was not recorded, for example when there are too many parameters.
            return EventRecordStatus.Recorded;
        }

        public void BeginLogEvent(string eventName) => BeginLogEvent(eventName, null);

        public void BeginLogEvent(string eventName, Dictionary<string, string> parameters) =>
            Debug.Log("[Flurry stand-in] BeginLogEvent " + eventName + Format(parameters));

        public void EndLogEvent(string eventName) => EndLogEvent(eventName, null);

        public void EndLogEvent(string eventName, Dictionary<string, string> parameters) =>
            Debug.Log("[Flurry stand-in] EndLogEvent " + eventName + Format(parameters));

        public void LogError(string errorID, string message, object target) =>
            Debug.Log("[Flurry stand-in] LogError " + errorID + ": " + message);
    }
}
