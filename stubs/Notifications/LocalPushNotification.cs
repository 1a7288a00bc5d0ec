// Stand-in for the device's local notifications (LocalPushNotification): it keeps the scheduled notifications and logs each request.
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public static class LocalPushNotification
    {
        private static int s_nextId;
        private static readonly Dictionary<int, string> s_scheduled = new Dictionary<int, string>();

        /// <summary>
        /// Schedules a notification the given milliseconds from now and returns its id.
        /// </summary>
        public static int SendLocalPushNotification(long millisFromNow, string title, string message, string cancelKey)
        {
            int id = s_nextId++;
            s_scheduled[id] = title;
            Debug.Log("Notification " + id + " in " + millisFromNow + " ms: " + title + " - " + message);
            return id;
        }

        public static void CancelLocalNotification(string cancelKey, int id)
        {
            if (s_scheduled.Remove(id))
            {
                Debug.Log("Notification " + id + " cancelled");
            }
        }

        public static void CancelAllLocalNotifications()
        {
            s_scheduled.Clear();
            Debug.Log("Notifications: all cancelled");
        }
    }
}
