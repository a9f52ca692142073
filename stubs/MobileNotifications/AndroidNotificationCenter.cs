// Stand-in for Unity Mobile Notifications on Android (the phone's notification service is not available here): keeps the channels and the scheduled notifications in memory.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        Low = 2,
        Default = 3
    }

    public enum NotificationStatus
    {
        Unknown = 0,
        Scheduled = 1,
        Delivered = 2
    }

    public struct AndroidNotificationChannel
    {
        public AndroidNotificationChannel(string id, string name, string description, Importance importance)
        {
            Id = id;
            Name = name;
            Description = description;
            Importance = importance;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
        public TimeSpan? RepeatInterval { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        private static readonly Dictionary<string, AndroidNotificationChannel> _channels = new Dictionary<string, AndroidNotificationChannel>();
        private static readonly Dictionary<int, AndroidNotification> _scheduled = new Dictionary<int, AndroidNotification>();
        private static int _lastId;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            _channels[channel.Id] = channel;
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            if (!_channels.ContainsKey(channelId))
            {
                throw new InvalidOperationException("Notification channel " + channelId + " is not registered");
            }
            _lastId++;
            _scheduled[_lastId] = notification;
            UnityEngine.Debug.Log("[Notifications] " + channelId + " #" + _lastId + " at " + notification.FireTime.ToString("u") + ": " + notification.Title + " - " + notification.Text);
            return _lastId;
        }

        public static NotificationStatus CheckScheduledNotificationStatus(int id)
        {
            AndroidNotification notification;
            if (!_scheduled.TryGetValue(id, out notification))
            {
                return NotificationStatus.Unknown;
            }
            return notification.FireTime > DateTime.Now ? NotificationStatus.Scheduled : NotificationStatus.Delivered;
        }

        public static void CancelAllNotifications()
        {
            _scheduled.Clear();
        }
    }
}
