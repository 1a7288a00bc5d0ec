// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): nothing is sent; each call is logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialize");
        }

        public static void SetCustomId(string customId)
        {
            Debug.Log("GameAnalytics: custom id " + customId);
        }

        public static void NewDesignEvent(string eventName, IDictionary<string, object> fields)
        {
            // Unlike the real SDK, nothing is sent; the event is only logged.
            Debug.Log("GameAnalytics: event " + eventName + string.Concat(fields.Select(field => " " + field.Key + "=" + field.Value)));
        }
    }
}
