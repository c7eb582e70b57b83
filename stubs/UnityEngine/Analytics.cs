// Stand-in for the engine's analytics service: each event is recorded and logged, nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class AnalyticsEvent
	{
		/// <summary>The events recorded, by name, with their parameters.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> recorded = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null)
		{
			return Custom("game_start", eventData);
		}

		public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
		{
			recorded.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			string parameters = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics event: " + customEventName + " {" + parameters + "}");
			// Always Ok, where Unity's service can also answer, for example, NotInitialized or
			// AnalyticsDisabled.
			return AnalyticsResult.Ok;
		}
	}

	public static class Analytics
	{
		public static AnalyticsResult FlushEvents()
		{
			Debug.Log("Analytics: flushed " + AnalyticsEvent.recorded.Count + " events");
			return AnalyticsResult.Ok;
		}
	}
}
