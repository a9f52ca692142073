using System;
using System.Collections.Generic;
using Unity.Notifications.Android;
using UnityEngine;

namespace zaltanix.localpushnotification
{
    public class LocalPushNotificationScheduler : MonoBehaviour
    {
        private const string DefaultChannel = "zombies_default";
        private const string SilentChannel = "zombies_silent";

        private void Awake()
        {
            AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel(DefaultChannel, Application.productName, "Game notifications", Importance.Default));
            AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel(SilentChannel, Application.productName, "Silent game notifications", Importance.Low));
            AndroidNotificationCenter.CancelAllNotifications();
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Schedule();
            }
            else
            {
                AndroidNotificationCenter.CancelAllNotifications();
            }
        }

        private void OnApplicationQuit()
        {
            Schedule();
        }

        public void Schedule()
        {
            AndroidNotificationCenter.CancelAllNotifications();
            Dictionary<string, PendingNotification> earliest = new Dictionary<string, PendingNotification>();
            foreach (LocalPushNotificationGenerator generator in GetComponentsInChildren<LocalPushNotificationGenerator>())
            {
                PendingNotification[] notifications = generator.GenerateNotifications();
                if (notifications == null)
                {
                    continue;
                }
                foreach (PendingNotification notification in notifications)
                {
                    PendingNotification known;
                    if (notification != null && notification.FireDelay > 0 && (!earliest.TryGetValue(notification.Id, out known) || notification.FireDelay < known.FireDelay))
                    {
                        earliest[notification.Id] = notification;
                    }
                }
            }
            foreach (PendingNotification notification in earliest.Values)
            {
                AndroidNotification native = new AndroidNotification
                {
                    Title = notification.Title,
                    Text = notification.Message,
                    FireTime = DateTime.Now.AddSeconds(notification.FireDelay),
                    RepeatInterval = notification.RepeatInterval > 0 ? TimeSpan.FromSeconds(notification.RepeatInterval) : (TimeSpan?) null
                };
                AndroidNotificationCenter.SendNotification(native, notification.Silent ? SilentChannel : DefaultChannel);
            }
        }
    }
}
