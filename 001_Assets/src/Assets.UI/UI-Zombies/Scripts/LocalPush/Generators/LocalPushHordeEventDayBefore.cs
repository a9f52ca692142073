/*
 * Schedules a single notification one day before a horde event starts. FindEvent walks the event
 * models in warehouse order and returns the first that is not started, running or finished, has
 * been advised, and is at least 24 hours from starting. GenerateNotification subtracts those 24
 * hours to get the delay. Null is returned when no event qualifies.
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
	public class LocalPushHordeEventDayBefore : LocalPushNotificationGenerator
	{
		[Inject]
		private IWarehouse<HordeEventModel> _hordeEventModels;

		[Inject]
		private HordeEventSystem _hordeEventSystem;

		[Inject]
		private GameSettings _gameSettings;

		public override PendingNotification[] GenerateNotifications()
		{
			HordeEventModel hordeEventModel = FindEvent();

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
				if (_hordeEventSystem.IsEventStarted(model))
				{
					continue;
				}

				if (_hordeEventSystem.IsEventRunning(model))
				{
					continue;
				}

				if (_hordeEventSystem.IsEventFinished(model))
				{
					continue;
				}

				if (!_hordeEventSystem.IsEventBeenAdvised(model))
				{
					continue;
				}

				// Events less than a day away are skipped because their one-day mark has already
				// passed.
				int timeToStart = _hordeEventSystem.CalculateTimeToStart(model);
				if (timeToStart < 24 * 3600)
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
			string message = LocalizationSystem.Localize("HE_NOTIFICATION_ONE_DAY_LEFT_TITLE", LocalizationSystem.ECategory.HordeEvents);
			string ticker = LocalizationSystem.Localize("HE_NOTIFICATION_ONE_DAY_LEFT_SUBTITLE", LocalizationSystem.ECategory.HordeEvents);

			// E.g. a start 100000 seconds away fires after 100000 - 86400 = 13600 seconds;
			// FindEvent keeps this from going negative.
			int timeToStart = _hordeEventSystem.CalculateTimeToStart(eventModel) - 24 * 3600;

			return new PendingNotification(title, message, ticker, "HORDE_EVENT_ONE_DAY_LEFT", timeToStart, -1, false);
		}
	}
}
