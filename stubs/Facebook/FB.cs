// Stand-in for the social-network SDK plug-in (namespace Facebook.Unity): app events are recorded and
// logged locally, app links come back empty and payments are always refused. Nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        private static readonly List<LoggedAppEvent> loggedEvents = new List<LoggedAppEvent>();

        /// <summary>
        /// Always empty in this stub, unlike the SDK, which gives the app id set in its settings.
        /// </summary>
        public static string AppId { get; } = string.Empty;

        /// <summary>
        /// The app events logged so far, oldest first.
        /// </summary>
        public static IList<LoggedAppEvent> LoggedEvents
        {
            get { return loggedEvents; }
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            loggedEvents.Add(new LoggedAppEvent(logEvent));
            string text = "App event " + logEvent;
            if (valueToSum.HasValue)
            {
                text += " value " + valueToSum.Value;
            }
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    text += " " + parameter.Key + "=" + parameter.Value;
                }
            }
            Debug.Log(text);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            callback?.Invoke(new Result(false, null));
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                callback?.Invoke(new Result(false, null));
            }
        }

        public static class Canvas
        {
            /// <summary>
            /// Never charges: the answer is always a cancelled payment with an error.
            /// </summary>
            public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax,
                string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
            {
                callback?.Invoke(new Result(true, "Payments are not available: no payment service is connected"));
            }
        }
    }

    public class LoggedAppEvent
    {
        public readonly string name;

        public LoggedAppEvent(string name)
        {
            this.name = name;
        }
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    public interface IAppLinkResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    internal class Result : IAppLinkResult, IPayResult
    {
        public Result(bool cancelled, string error)
        {
            Cancelled = cancelled;
            Error = error;
        }

        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        public string RawResult
        {
            // A fixed empty object in this stub, where the SDK gives the raw text of the answer.
            get { return "{}"; }
        }
    }

    public static class AppEventName
    {
        public const string UnlockedAchievement = "unlocked_achievement";
    }

    public static class AppEventParameterName
    {
        public const string Description = "description";
    }

    public static class Constants
    {
        public static bool IsMobile
        {
            // Always false in this stub, even on a phone, unlike the SDK, which gives true on
            // Android and iOS builds.
            get { return false; }
        }
    }
}
