/*
 * Forwards Refresh, animated by default, to the notification counter widget on the squad menu
 * button.
 */
namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
	using Zaltanix.Zombies.UI.Widgets.Notifications;

	using UnityEngine;
	using UnityEngine.UI;

	[BehaviorDesigner.Runtime.Tasks.RequiredComponent(typeof(Button))]
	public class SquadMenuButton : MonoBehaviour
	{
		[SerializeField] private NotificationCounterWidget _notificationCounterWidget;

		public void Refresh(bool animated = true)
		{
			_notificationCounterWidget.Refresh(animated);
		}
	}
}
