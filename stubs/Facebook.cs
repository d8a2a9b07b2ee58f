// Stand-in for the Facebook SDK for Unity (Facebook.Unity; sign-in: a plain stand-in) and its MiniJSON parser
// (Facebook.MiniJSON: a working replacement that hands on to Newtonsoft.Json). The Facebook user is this
// machine's player, from the settings FB_USER_ID, FB_USER_NAME and FB_USER_EMAIL; every dialog is accepted
// unless the host has said that the user cancels the next one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string RawResult { get; }

        bool Cancelled { get; }

        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public static class FB
    {
        private class Result : ILoginResult, IGraphResult, IAppRequestResult
        {
            public string RawResult { get; set; }

            public bool Cancelled { get; set; }

            public string Error { get; set; }
        }

        private static int posts;

        // Set by the host: the user cancels the next dialog.
        public static bool CancelNext;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        // No sign-in is kept from an earlier run.
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            IsLoggedIn = false;
            onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            callback(LogIn(permissions));
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            callback(LogIn(permissions));
        }

        /// <summary>
        /// Unlike the SDK, nothing is sent to the Graph API. Only me?fields= and a POST to
        /// /me/photos are answered, from the settings and a counter, and the form data is ignored.
        /// Any other query, and every query before sign-in, returns an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
        {
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "not logged in";
            }
            else if (query.StartsWith("me?fields="))
            {
                string[] fields = query.Substring("me?fields=".Length).Split(',');
                result.RawResult = JsonConvert.SerializeObject(User.Where(field => fields.Contains(field.Key)).ToDictionary(field => field.Key, field => field.Value));
            }
            else if (query == "/me/photos" && method == HttpMethod.POST)
            {
                result.RawResult = JsonConvert.SerializeObject(new Dictionary<string, string> { { "id", User["id"] + "_" + ++posts } });
            }
            else
            {
                result.Error = "unsupported query " + query;
            }
            callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Result result = Dialog();
            if (!result.Cancelled) result.RawResult = JsonConvert.SerializeObject(new Dictionary<string, string> { { "request", User["id"] + "_" + ++posts }, { "message", message } });
            callback(result);
        }

        private static Dictionary<string, string> User
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "id", Environment.GetEnvironmentVariable("FB_USER_ID") ?? "100001" },
                    { "name", Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "Player" },
                    { "email", Environment.GetEnvironmentVariable("FB_USER_EMAIL") ?? "player@localhost" }
                };
            }
        }

        /// <summary>
        /// No dialog is shown: unless the host has cancelled it, sign-in succeeds at once and
        /// reports every requested permission as granted, where the SDK grants only what the user
        /// accepts.
        /// </summary>
        private static Result LogIn(IEnumerable<string> permissions)
        {
            Result result = Dialog();
            if (!result.Cancelled)
            {
                IsLoggedIn = true;
                result.RawResult = JsonConvert.SerializeObject(new Dictionary<string, object> { { "user_id", User["id"] }, { "granted_permissions", permissions } });
            }
            return result;
        }

        private static Result Dialog()
        {
            // CancelNext is cleared here, so one decline cancels only the next login or app
            // request.
            Result result = new Result { Cancelled = CancelNext };
            if (CancelNext) result.RawResult = "{\"cancelled\":true}";
            CancelNext = false;
            return result;
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Objects as Dictionary<string, object>, arrays as List<object>, whole numbers as long, others as double;
        // null for text that is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    JToken token = JToken.ReadFrom(reader);
                    return reader.Read() ? null : Plain(token);
                }
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        private static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array:
                    return token.Select(Plain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                    return null;
                default:
                    return token.Value<string>();
            }
        }
    }
}
