using UnityEngine;

namespace zaltanix.localpushnotification
{
    public abstract class LocalPushNotificationGenerator : MonoBehaviour
    {
        public abstract PendingNotification[] GenerateNotifications();
    }
}
