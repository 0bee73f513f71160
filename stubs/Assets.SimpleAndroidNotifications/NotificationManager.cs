/*
 * Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications). No device here:
 * Send schedules a notification under its id and Cancel removes it, each printing one line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

    public static class NotificationManager
    {
        static readonly Dictionary<int, string> scheduled = new Dictionary<int, string>();

        public static int Send(int id, TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            scheduled[id] = title;
            Debug.Log($"[notifications] {id} scheduled in {delay}: {title} | {message}");
            return id;
        }

        public static void Cancel(int id)
        {
            if (scheduled.Remove(id)) Debug.Log($"[notifications] {id} cancelled");
        }
    }
}
