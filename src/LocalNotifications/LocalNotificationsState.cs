/*
 * Serializable notification states; not_initialized aliases none, so both equal zero.
 */
using System;

namespace BAT.LocalNotifications
{
    [Serializable]
    public enum LocalNotificationsState
    {
        none,
        canceled1,
        canceled2,
        accepted,
        not_initialized = none
    }
}
