// Stand-in for SimpleAndroidNotifications: local reminders are recorded and printed, not shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

    public static class NotificationManager
    {
        /// <summary>The reminders scheduled now, by id.</summary>
        public static readonly SortedDictionary<int, (TimeSpan delay, string title, string message)> Scheduled =
            new SortedDictionary<int, (TimeSpan, string, string)>();

        /// <summary>
        /// smallIconColor and smallIcon are ignored here, while the plugin uses them to tint and
        /// choose the notification's small icon.
        /// </summary>
        public static int SendWithAppIcon(int id, TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            Scheduled[id] = (delay, title, message);
            StandIn.Engine.Output($"[Notification] #{id} in {delay}: {title}: {message}");
            return id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            StandIn.Engine.Output("[Notification] all cancelled");
        }
    }
}
