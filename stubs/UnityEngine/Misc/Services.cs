// Stand-in for Unity's Analytics and crash reporting services (UnityEngine.Analytics, UnityEngine.CrashLog): log the event / do nothing.
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[analytics] " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }
    }
}
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion, string userId) { }
    }
}
