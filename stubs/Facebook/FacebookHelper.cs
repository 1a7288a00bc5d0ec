// Stand-in for the framework's Facebook wrapper (Core.Facebook.FacebookHelper) over the Facebook SDK stand-in: nobody is logged in, so every leaderboard, invite and share call fails.
using System;
using Facebook.Unity;
using UnityEngine;

namespace Core.Facebook
{
    public static class FacebookHelper
    {
        public static bool IsInitialized()
        {
            return FB.IsInitialized;
        }

        public static bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public static void GetAppRequests(Action<IGraphResult> callback)
        {
            FB.API("/me/apprequests", HttpMethod.GET, result => callback(result));
        }

        public static void DeleteAppRequests(string requestId)
        {
            FB.API(requestId, HttpMethod.DELETE, result => { });
        }

        /// <summary>
        /// The friends' scores as the Graph JSON that FBLeaderboardData reads; here the error callback.
        /// </summary>
        public static void GetLeaderboard(Action<string> success, Action error)
        {
            Request("/app/scores", HttpMethod.GET, success, error);
        }

        public static void GetMyLeaderboardScore(Action<string> success, Action error)
        {
            Request("/me/scores", HttpMethod.GET, success, error);
        }

        public static void PostLeaderboardScore(int score, Action success = null)
        {
            Request("/me/scores?score=" + score, HttpMethod.POST, json => success?.Invoke(), null);
        }

        public static void SendAppInvite(string appLink, string imageUrl, Action<bool> callback)
        {
            Debug.Log("Facebook: app invite " + appLink + " not sent (not logged in)");
            callback(false);
        }

        public static void ShareLink(Uri contentUrl, string contentTitle, Action<bool> callback)
        {
            Debug.Log("Facebook: share " + contentUrl + " not sent (not logged in)");
            callback(false);
        }

        /// <summary>
        /// Sends the Graph call; as the SDK stand-in fails every call, the error callback answers.
        /// </summary>
        private static void Request(string query, HttpMethod method, Action<string> success, Action error)
        {
            FB.API(query, method, result =>
            {
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    success(result.RawResult);
                }
                else if (error != null)
                {
                    error();
                }
            });
        }
    }
}
