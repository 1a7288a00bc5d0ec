using System.Collections.Generic;
using GameAnalyticsSDK;

namespace Core.Analytics
{
    /// <summary>
    /// Sends analytics events, with named parameters, to the analytics service.
    /// </summary>
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public object value;

            public Param()
            {
            }

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string eventName, string paramName, object value)
        {
            SendEvent(eventName, new Param(paramName, value));
        }

        public static void SendEvent(string eventName, params Param[] parameters)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (Param param in parameters)
            {
                fields[param.name] = param.value;
            }
            GameAnalytics.NewDesignEvent(eventName, fields);
        }

        /// <summary>
        /// A milestone event (score reached, games played) that ad targeting reads; it goes under
        /// the "ad" category.
        /// </summary>
        public static void SendAdEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent("ad:" + eventName, new Dictionary<string, object>());
        }
    }
}
