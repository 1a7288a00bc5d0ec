/*
 * Serializable pair of an integer id and a string of data.
 */
using System;

namespace Assets.SimpleAndroidNotifications.Data
{
    [Serializable]
    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }
}
