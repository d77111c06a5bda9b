// Stand-in for Unity's iOS notification API (UnityEngine.iOS: NotificationServices, LocalNotification, NotificationType):
// records registrations and scheduled local notifications; no device token is ever issued (no remote push service here).
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public sealed class LocalNotification
    {
        public static string defaultSoundName => "default";
        public DateTime fireDate { get; set; }
        public string alertBody { get; set; }
        public string soundName { get; set; }
    }

    public static class NotificationServices
    {
        static readonly List<LocalNotification> _scheduled = new List<LocalNotification>();

        static NotificationServices() { Engine.Resetting += () => { _scheduled.Clear(); enabledNotificationTypes = NotificationType.None; }; }

        public static NotificationType enabledNotificationTypes { get; private set; }
        public static byte[] deviceToken => null;
        public static LocalNotification[] scheduledLocalNotifications => _scheduled.ToArray();

        public static void RegisterForNotifications(NotificationType notificationTypes) => RegisterForNotifications(notificationTypes, true);
        /// <summary>
        /// registerForRemote is ignored here; in Unity, passing true also asks for a remote device
        /// token.
        /// </summary>
        public static void RegisterForNotifications(NotificationType notificationTypes, bool registerForRemote) => enabledNotificationTypes = notificationTypes;
        public static void ScheduleLocalNotification(LocalNotification notification) => _scheduled.Add(notification);
        public static void CancelAllLocalNotifications() => _scheduled.Clear();
        /// <summary>
        /// Empty here; Unity's version discards the list of received local notifications, which
        /// this stub does not keep.
        /// </summary>
        public static void ClearLocalNotifications() { }
    }
}
