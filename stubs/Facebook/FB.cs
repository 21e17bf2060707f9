// Stand-in for the Facebook SDK (Facebook.Unity): login and the Graph "/me" answer only for the account that the host or a test set in FB.configuredAccount (none: the login is cancelled); app events are recorded and logged. Answers come after the current frame, as the SDK's do.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    // The parsed answer: the values, or {"error": message} as the SDK's answers hold.
    internal class Result : ILoginResult, IGraphResult
    {
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string Error { get { return ResultDictionary.ContainsKey("error") ? (string)ResultDictionary["error"] : null; } }
        public bool Cancelled { get { return ResultDictionary.ContainsKey("cancelled"); } }

        internal Result(IDictionary<string, object> values)
        {
            ResultDictionary = values;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(ResultDictionary);
        }
    }

    public static class FB
    {
        // The stand-in's own (not Facebook's): the device's account as its Graph profile, e.g. {"id", "name", "email"} (null: none); clearing it logs out.
        public static Dictionary<string, object> configuredAccount;
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();
        private static bool loggedIn;

        // Stand-in only: no account, logged out, no events recorded.
        public static void standInReset()
        {
            configuredAccount = null;
            loggedIn = false;
            lock (loggedEvents) loggedEvents.Clear();
        }

        private static bool IsLoggedIn
        {
            get { return loggedIn && configuredAccount != null; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            SdkStandIn.later(() =>
            {
                loggedIn = configuredAccount != null;
                Debug.Log("FB: login " + (loggedIn ? "as " + configuredAccount["id"] : "cancelled, no account"));
                var values = loggedIn ? new Dictionary<string, object> { { "user_id", configuredAccount["id"] } } : new Dictionary<string, object> { { "cancelled", true } };
                if (callback != null) callback(new Result(values));
            });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            SdkStandIn.later(() =>
            {
                Result result;
                if (!query.StartsWith("/me")) result = error("Unsupported request: " + query);
                else if (!IsLoggedIn) result = error("An active access token must be used to query information about the current user.");
                else result = new Result(profile(query));
                Debug.Log("FB: API " + query + " -> " + result);
                if (callback != null) callback(result);
            });
        }

        private static Result error(string message)
        {
            return new Result(new Dictionary<string, object> { { "error", message } });
        }

        private static Dictionary<string, object> profile(string query)
        {
            int start = query.IndexOf("fields=");
            IEnumerable<string> fields = start < 0 ? new[] { "id", "name" } : query.Substring(start + 7).Split('&')[0].Split(',').Select(f => f.Trim());
            return fields.Where(configuredAccount.ContainsKey).ToDictionary(f => f, f => configuredAccount[f]);
        }

        public static void LogOut()
        {
            loggedIn = false;
            Debug.Log("FB: logged out");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var values = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            if (valueToSum.HasValue) values["_valueToSum"] = valueToSum.Value;
            SdkStandIn.record(loggedEvents, "FB", logEvent, values);
        }
    }
}
