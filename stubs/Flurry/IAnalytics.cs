// Stand-in for the Flurry plug-in's IAnalytics.
using System.Collections.Generic;

namespace Analytics
{
    public interface IAnalytics
    {
        void SetLogLevel(LogLevel level);
        void StartSession(string iOSApiKey, string androidApiKey);
        EventRecordStatus LogEvent(string eventName);
        EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters);
        void BeginLogEvent(string eventName);
        void BeginLogEvent(string eventName, Dictionary<string, string> parameters);
        void EndLogEvent(string eventName);
        void EndLogEvent(string eventName, Dictionary<string, string> parameters);
        void LogError(string errorID, string message, object target);
    }
}
