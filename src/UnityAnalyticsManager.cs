/*
 * Sends test analytics on Start: a standard game-start event and a custom event named testCustom
 * with a device property, logging each result and then flushing queued events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace RenraVio
{
    public class UnityAnalyticsManager: MonoBehaviour
    {
        private void Start()
        {
            TestAnalytics();
        }

        void TestAnalytics()
        {
            // test std event
            var testProps = new Dictionary<string, object>();   // optional dictionary of custom data
            testProps["device"] = "android";
            Debug.Log("TEST: SENDING ANALYTICS STANDARD EVENT");
            // Each call returns an AnalyticsResult that is only logged, so a failed send is not
            // retried.
            AnalyticsResult testResult = AnalyticsEvent.GameStart();
            Debug.Log(testResult);

			// test custom event
			Debug.Log("TEST: SENDING ANALYTICS CUSTOM EVENT");
            testResult = AnalyticsEvent.Custom("testCustom", testProps);
            Debug.Log(testResult);

            Analytics.FlushEvents();
        }
    }
}
