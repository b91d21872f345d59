// Stand-in for Assets.SimpleAndroidNotifications.NotificationManager (Simple Android Notifications plug-in): scheduled notifications are recorded in Scheduled and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public class Notification
        {
            public int Id;
            public TimeSpan Delay;
            public string Title;
            public string Message;
            public NotificationIcon Icon;
        }

        public static readonly List<Notification> Scheduled = new List<Notification>();

        private static int lastId;

        /// <summary>
        /// Nothing is posted to Android and smallIconColor is dropped; entries stay in Scheduled
        /// until CancelAll, with ids counting up from 1.
        /// </summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            var notification = new Notification { Id = ++lastId, Delay = delay, Title = title, Message = message, Icon = smallIcon };
            Scheduled.Add(notification);
            Debug.Log("Notifications: #" + notification.Id + " \"" + title + "\" in " + delay);
            return notification.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("Notifications: all cancelled");
        }
    }
}
