/*
 * Names the icon choices available for a posted Android notification.
 */
namespace Assets.SimpleAndroidNotifications
{

    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Heart,
        Message,
        Star,
    }
}
