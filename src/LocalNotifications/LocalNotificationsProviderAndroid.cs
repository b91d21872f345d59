/*
 * Android provider. Scheduling turns an absolute time into a delay from the device's local clock
 * and sends it with the app icon. Cancelling clears every scheduled notification.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using NotificationManager = Assets.SimpleAndroidNotifications.NotificationManager;

namespace BAT.LocalNotifications {
    public class LocalNotificationsProviderAndroid : ILocalNotificationsProvider {
        public void Init() {}

        public void ScheduleNotification(DateTime notificationTime, string title, string message) {
            // Uses DateTime.Now, so notificationTime is taken as local time; a time in the past
            // gives a negative delay.
            var delta = notificationTime - DateTime.Now;

            NotificationManager.SendWithAppIcon(delta, title, message, Color.white, NotificationIcon.Message);
        }

        public void CancelAllNotifications() {
            NotificationManager.CancelAll();
        }
    }
}
