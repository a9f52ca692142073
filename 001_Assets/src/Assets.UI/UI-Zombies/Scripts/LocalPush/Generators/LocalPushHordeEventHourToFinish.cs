/*
 * Schedules a single notification one hour before a running horde event ends. FindEvent returns
 * the first model in warehouse order that is started and running, not finished, with at least an
 * hour left. GenerateNotification subtracts that hour from the time to finish to get the delay.
 * Null is returned when no event qualifies.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.HordeEvent;
using zaltanix.corebase;
using zaltanix.localpushnotification;
using Zenject;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Systems.HordeEvent;

namespace Zaltanix.Zombies.LocalPush
{
	public class LocalPushHordeEventHourToFinish : LocalPushNotificationGenerator
	{
		[Inject]
		private IWarehouse<HordeEventModel> _hordeEventModels;

		[Inject]
		private HordeEventSystem _hordeEventSystem;

		[Inject]
		private GameSettings _gameSettings;

		public override PendingNotification[] GenerateNotifications()
		{
			var hordeEventModel = FindEvent();
			if (hordeEventModel == null)
			{
				return null;
			}

			PendingNotification[] result = new PendingNotification[1];
			result[0] = GenerateNotification(hordeEventModel);
			return result;
		}

		private HordeEventModel FindEvent()
		{
			foreach (HordeEventModel model in _hordeEventModels)
			{
				if (!_hordeEventSystem.IsEventStarted(model))
				{
					continue;
				}

				if (!_hordeEventSystem.IsEventRunning(model))
				{
					continue;
				}

				if (_hordeEventSystem.IsEventFinished(model))
				{
					continue;
				}

				int timeToFinish = _hordeEventSystem.CalculateTimeToFinish(model);
				// Events ending within the hour are skipped because the warning time has passed.
				if (timeToFinish < 3600)
				{
					continue;
				}

				return model;
			}
			return null;
		}

		private PendingNotification GenerateNotification(HordeEventModel eventModel)
		{
			string title = _gameSettings.APP_NAME;
			string message = LocalizationSystem.Localize("HE_NOTIFICATION_ONE_HOUR_TO_FINISH_TITLE", LocalizationSystem.ECategory.HordeEvents);
			string ticker = LocalizationSystem.Localize("HE_NOTIFICATION_ONE_HOUR_TO_FINISH_SUBTITLE", LocalizationSystem.ECategory.HordeEvents);

			// E.g. finishing in 7200 seconds fires after 7200 - 3600 = 3600 seconds.
			int timeToFinish = _hordeEventSystem.CalculateTimeToFinish(eventModel) - 3600;

			return new PendingNotification(title, message, ticker, "HE_NOTIFICATION_ONE_HOUR_TO_FINISH", timeToFinish, -1, false);
		}
	}
}
