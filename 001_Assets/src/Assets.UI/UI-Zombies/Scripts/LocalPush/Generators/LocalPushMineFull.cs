/*
 * Schedules notifications for when orchard and junkyard buildings fill their storage.
 * GenerateNotifications collects at most two, one per template, each timed by the soonest-filling
 * room of that template as computed by GetTimeToFill. The orchard one is built only after the user
 * model's emptiedSupplies flag is set. Missing models are reported through the assertion system,
 * and GetTimeToFill returns 0 for them; as the minimum, that 0 suppresses the notification for the
 * whole template. Null is returned when neither notification is produced.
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
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Frameworks.Assertion.Systems;
using UserModel = Zaltanix.Zombies.Model.User.UserModel;

namespace Zaltanix.Zombies.LocalPush
{
	public class LocalPushMineFull : LocalPushNotificationGenerator
	{
		[Inject] private GameSettings gameSettings = null;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
		[Inject] private Zaltanix.Game.GameStaticModel _gameStaticModel;
		[Inject] private UserController _userController;
		[Inject] private ServerTimeController _serverTime;
		[Inject(Id = "localplayer")] private UserModel _userModel;
		[Inject] private AssertionSystem _assertionSystem;

		public override PendingNotification[] GenerateNotifications()
		{
			List<PendingNotification> notifications = new List<PendingNotification>();
			var notification = CreateOrchardNotification();
			if (notification != null)
			{
				notifications.Add(notification);
			}
			notification = CreateJunkyardNotification();
			if (notification != null)
			{
				notifications.Add(notification);
			}
			if (notifications.Count > 0)
			{
				return notifications.ToArray();
			}

			return null;
		}

		private PendingNotification CreateOrchardNotification()
		{
			// Orchard pushes wait for this flag; the junkyard path has no such gate.
			if (!_userModel.emptiedSupplies)
			{
				return null;
			}

			bool valid = false;
			double timeToFill = double.PositiveInfinity;
			foreach (var roomId in _gameDynamicModel.Rooms)
			{
				var roomDynamicModel = _gameDynamicModel.GetRoom(roomId);
				// Rooms the assertion system flags as null are skipped instead of stopping the
				// scan.
				if (_assertionSystem.IsEqual(null, roomDynamicModel, "Building dynamic model not found while generating local push"))
				{
					continue;
				}

				if (roomDynamicModel.templateId == "orchard")
				{
					// Keeps the smallest fill time over all orchards so the push fires when the
					// first one is full.
					timeToFill = System.Math.Min(timeToFill, GetTimeToFill(roomDynamicModel));
					valid = true;
				}
			}

			// No orchard, or a 0 from any orchard (already full or data missing), cancels the
			// orchard push.
			if (!valid || timeToFill == double.PositiveInfinity || timeToFill == 0)
			{
				return null;
			}

			string title = gameSettings.APP_NAME;
			string localize = LocalizationSystem.Localize("NA_MAX_ORCHARD_NOTIFICATION_TITLE", LocalizationSystem.ECategory.NATIVE);
			string localize2 = LocalizationSystem.Localize("NA_MAX_ORCHARD_NOTIFICATION_TICKER", LocalizationSystem.ECategory.NATIVE);
			string id = "MAX_ORCHARD";
			return new PendingNotification(title, localize, localize2, id, timeToFill, -1, false);
		}

		private PendingNotification CreateJunkyardNotification()
		{
			bool valid = false;
			double timeToFill = double.PositiveInfinity;
			foreach (var roomId in _gameDynamicModel.Rooms)
			{
				var roomDynamicModel = _gameDynamicModel.GetRoom(roomId);
				if (_assertionSystem.IsEqual(null, roomDynamicModel, "Building dynamic model not found while generating local push"))
				{
					continue;
				}

				if (roomDynamicModel.templateId == "junkyard")
				{
					// Same minimum over all junkyards as in the orchard path.
					timeToFill = System.Math.Min(timeToFill, GetTimeToFill(roomDynamicModel));
					valid = true;
				}
			}

			// No junkyard, or a 0 from any junkyard, cancels the junkyard push.
			if (!valid || timeToFill == double.PositiveInfinity || timeToFill == 0)
			{
				return null;
			}

			string title = gameSettings.APP_NAME;
			string localize = LocalizationSystem.Localize("NA_MAX_JUNKYARD_NOTIFICATION_TITLE", LocalizationSystem.ECategory.NATIVE);
			string localize2 = LocalizationSystem.Localize("NA_MAX_JUNKYARD_NOTIFICATION_TICKER", LocalizationSystem.ECategory.NATIVE);
			string id = "MAX_JUNKYARD";
			return new PendingNotification(title, localize, localize2, id, timeToFill, -1, false);
		}

		/// <summary>
		/// Returns the seconds until the room's building fills its storage, at least 5, or 0 when
		/// any model or table is missing or the storage is already full.
		/// </summary>
		private double GetTimeToFill(RoomDynamicModel roomDynamicModel)
		{
			if (_assertionSystem.IsEqual(null, roomDynamicModel, "Room dynamic model passed to method is null"))
			{
				return 0;
			}
			if (_assertionSystem.IsEqual(null, _gameDynamicModel, "Game dynamic model zenject error on LocalPushMineFull"))
			{
				return 0;
			}

			var mineDynModel = _gameDynamicModel.GetBuilding(roomDynamicModel.building_id);
			if (_assertionSystem.IsEqual(null, mineDynModel, "Building dynamic model not found while generating local push"))
			{
				return 0;
			}

			var mineStatModel = _gameStaticModel.GetBuilding(mineDynModel.templateId);
			if (_assertionSystem.IsEqual(null, mineStatModel, "Building static model not found while generating local push"))
			{
				return 0;
			}

			int storedResources = mineDynModel.storedResources;
			if (_assertionSystem.IsEqual(null, mineStatModel.resource_storage, "Building static model has not initialized the resource storage"))
			{
				return 0;
			}
			// Capacity at the building's level, with the level clamped to the range of the
			// production table.
			int bufferSize = mineStatModel.resource_storage[Mathf.Clamp(mineDynModel.level, 0, mineStatModel.resource_production.Length - 1)];
			int emptyBufferLeft = bufferSize - storedResources;
			// A full or overfull store returns 0, which suppresses that template's push in the
			// callers.
			if (emptyBufferLeft <= 0)
			{
				return 0;
			}
			if (_assertionSystem.IsEqual(null, mineStatModel.resource_production, "Building static model has not initialized the resource production"))
			{
				return 0;
			}
			int resourceProduction = mineStatModel.resource_production[Mathf.Clamp(mineDynModel.level, 0, mineStatModel.resource_production.Length - 1)];

			// Seconds per unit, rounded up, times free slots; e.g. 60 per hour is 60 seconds per
			// unit, and with 30 free slots that gives 1800 seconds.
			int emptyBufferProductiveTime = (int)Mathf.Ceil((1.0f / ((resourceProduction) / 3600.0f))) * emptyBufferLeft;

			int now = _serverTime.GetServerTimestamp();
			int timeElapsed = now - mineDynModel.lastProductionTime;
			// Time since the last production is subtracted; e.g. 1800 - 200 = 1600 seconds.
			int timeLeft = emptyBufferProductiveTime - timeElapsed;


			// The 5-second floor means a computed fill never returns 0, so only the failure paths
			// suppress the push.
			return Mathf.Max(timeLeft, 5);
		}
	}
}
