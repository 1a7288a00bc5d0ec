// Stand-in for the Facebook SDK (Facebook.Unity): initialised, but every login is refused (cancelled) and every Graph call fails.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    /// <summary>
    /// The token of a logged-in user; there is none while nobody is logged in.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    /// <summary>
    /// A finished request: the dialog was cancelled, or the call failed with an error.
    /// </summary>
    public class Result : ILoginResult, IGraphResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public AccessToken AccessToken { get { return null; } }

        public Result(bool cancelled, string error)
        {
            Cancelled = cancelled;
            Error = error;
            ResultDictionary = new Dictionary<string, object>();
            if (cancelled)
            {
                ResultDictionary["cancelled"] = true;
            }
            if (error != null)
            {
                ResultDictionary["error"] = error;
            }
            RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(ResultDictionary);
        }
    }

    public static class FB
    {
        public static bool IsInitialized
        {
            // Always true in this stub; the real SDK reports true only after FB.Init has finished.
            get { return true; }
        }

        public static bool IsLoggedIn
        {
            // CurrentAccessToken is never set in this stub, so this is always false.
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: login with read permissions " + string.Join(",", permissions) + " refused (cancelled)");
            // No login dialog opens; the callback gets a cancelled result at once, unlike the real
            // SDK.
            callback(new Result(true, null));
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: login with publish permissions " + string.Join(",", permissions) + " refused (cancelled)");
            callback(new Result(true, null));
        }

        public static void LogOut()
        {
            Debug.Log("Facebook: log out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Debug.Log("Facebook: " + method + " " + query + " failed (not logged in)");
            // Every Graph call fails at once with "not logged in", whatever the query.
            callback(new Result(false, "not logged in"));
        }
    }
}
