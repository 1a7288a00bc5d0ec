// Stand-in for the framework's in-game notification badges (Core.Notifications.NotificationRefresher): logs each item announced.
using Core.Utils;
using UnityEngine;

namespace Core.Notifications
{
    public class NotificationRefresher : MonoSingleton<NotificationRefresher>
    {
        public void SendLocalNotification(string id, string type)
        {
            Debug.Log("Notification badge: new " + type + " " + id);
        }
    }
}
