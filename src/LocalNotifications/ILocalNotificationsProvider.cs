/*
 * Contract for local notifications: initialize, schedule a titled message for a given time, or
 * cancel all.
 */
using System;

namespace BAT.LocalNotifications
{
    public interface ILocalNotificationsProvider
    {
        void Init();

        void ScheduleNotification(DateTime notificationTime, string title, string message);

        void CancelAllNotifications();
    }
}
