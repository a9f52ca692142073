/*
 * Schedules one notification for when the first supply unit will be produced, only while the user
 * holds zero supplies. CreateNotification takes the first room whose template is "orchard", loads
 * its building's dynamic and static models, and derives seconds per unit from the hourly
 * production at the building's level. The delay is that unit time minus the time since the
 * building last produced, floored at 5 seconds. Any missing room or model yields null.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Players;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.User.Requests;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.controllers;
using zaltanix.localpushnotification;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.LocalPush
{
	public class LocalPushFirstSupply : LocalPushNotificationGenerator
	{
		[Inject] private GameSettings gameSettings = null;
		[Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
		[Inject] private Zaltanix.Game.GameStaticModel _gameStaticModel;
		[Inject] private UserController _userController;
		[Inject] private ServerTimeController _serverTime;

		public override PendingNotification[] GenerateNotifications()
		{
			if (gameSettings == null || _gameDynamicModel == null || _gameStaticModel == null || _userController == null || _serverTime == null)
			{
				return null;
			}

			int supply = _userController.GetResourceAmount("supplies");
			if (supply == 0)
			{
				PendingNotification[] result = new PendingNotification[]{ CreateNotification() };
				// A null from CreateNotification means no orchard or building data, so nothing is
				// returned.
				if (result[0] != null)
				{
					return result;
				}
			}
			return null;
		}

		private PendingNotification CreateNotification()
		{
			RoomDynamicModel buildingDynamicModel = null;
			foreach (string roomId in _gameDynamicModel.Rooms)
			{
				var roomDynamicModel = _gameDynamicModel.GetRoom(roomId);
				if (roomDynamicModel != null && roomDynamicModel.templateId == "orchard")
				{
					buildingDynamicModel = roomDynamicModel;
					break;
				}
			}

			if (buildingDynamicModel == null)
			{
				return null;
			}

			BuildingDynamicModel buildDynModel = _gameDynamicModel.GetBuilding(buildingDynamicModel.building_id);
			BuildingStaticModel buildStatModel = buildDynModel != null ? _gameStaticModel.GetBuilding(buildDynModel.templateId) : null;
			if (buildDynModel == null || buildStatModel == null)
			{
				return null;
			}

			// Levels past the end of the production table use its last entry; negative levels use
			// the first.
			int buildLevel = Mathf.Clamp(buildDynModel.level, 0, buildStatModel.resource_production.Length - 1);
			int resourceProduction = buildStatModel.resource_production[buildLevel];

			// Production is units per hour, so this is 3600 / rate rounded up; e.g. 7 per hour
			// gives ceil(514.29) = 515 seconds.
			int productionTime = Mathf.CeilToInt((1.0f / ((resourceProduction)/3600.0f)));

			int now = _serverTime.GetServerTimestamp();
			int timeElapsed = now - buildDynModel.lastProductionTime;
			// Progress already made toward the next unit is subtracted; e.g. 515 - 200 elapsed =
			// 315 seconds.
			int timeLeft =  productionTime - timeElapsed;

			string appName = gameSettings.APP_NAME;
			double fireDate = Mathf.Max(timeLeft, 5);
			string localize = LocalizationSystem.Localize("NA_FIRST_SUPPLY_NOTIFICATION_TITLE", LocalizationSystem.ECategory.NATIVE);
			string localize2 = LocalizationSystem.Localize("NA_FIRST_SUPPLY_NOTIFICATION_TICKER", LocalizationSystem.ECategory.NATIVE);
			string id = "FIRST_SUPPLY";
			return new PendingNotification(appName, localize, localize2, id, fireDate, -1, false);
		}
	}
}
