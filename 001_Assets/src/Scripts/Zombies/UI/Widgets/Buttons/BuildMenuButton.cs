/*
 * Refresh forwards its animated flag, true by default, to the buildable-rooms notification
 * counter, which updates the build menu button's badge.
 */
namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
	using Zaltanix.Zombies.Controllers.Rooms;
	using Zaltanix.Zombies.UI.Widgets.Notifications;

	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;
	using Zaltanix.Zombies.Systems.Tutorial;

	[RequireComponent(typeof(Button))]
	public class BuildMenuButton : MonoBehaviour
	{
		[Header("Parameters")]
		[SerializeField] private Color _noSalecolor;
		[SerializeField] private Color _hasSaleColor;

		[Header("References")]
		[SerializeField] private Image _background;
		[SerializeField] private NotificationCounterWidget _buildableRoomsNotificationWidget;
		[SerializeField] private NotificationCounterWidget _saleAvailableNotificationWidget;

		[Inject] private TutorialSystem _tutorialSystem;

		public void Refresh(bool animated = true)
		{
			RefreshNotifications(animated);
		}

		private void RefreshNotifications(bool animated = true)
		{
			_buildableRoomsNotificationWidget.Refresh(animated);
		}
	}
}
