// Stand-in for the phone's notifications plug-in (Assets.SimpleAndroidNotifications): a scheduled notification is
// logged and kept in Pending, which the host and tests read, until CancelAll.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Event }

    public static class NotificationManager
    {
        public static readonly List<string> Pending = new List<string>();

        public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            string notification = title + ": " + message + " in " + delay.TotalSeconds + " s";
            Pending.Add(notification);
            Debug.Log("Notification scheduled: " + notification);
        }

        public static void CancelAll()
        {
            Pending.Clear();
        }
    }
}
