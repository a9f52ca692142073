/*
 * Reacts to game event strings: the "Notification" event shows a DoozyUI notification with the
 * "Notification" name, 5 and a fixed message; other events are ignored.
 */
#region

using DoozyUI;
using UnityEngine;

#endregion

namespace zaltanix.game.ui
{
    public class UINotificationController : MonoBehaviour
    {
        public void OnGameEvent(string gameEvent)
        {
            switch (gameEvent)
            {
                case "Notification":
                    UIManager.ShowNotification("Notification", 5, true, string.Empty, "Quick notification \n 5 seconds lifetime");
                    break;
            }
        }
    }
}
