/*
 * Builds local push notifications for free gacha pulls, one per quest in the "FREE-GACHAS" group.
 * An uncompleted quest becomes available at its start time plus its first target value in seconds;
 * quests already completed or past that time give no notification. When none qualify the method
 * returns null instead of an empty array.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.localpushnotification;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.LocalPush
{
	public class LocalPushFreeGacha : LocalPushNotificationGenerator
	{
		[Inject] private IWarehouse<QuestGroup> _questsGroupWarehouse;
		[Inject] private GameSettings _gameSettings;
		[Inject] private ServerTimeController _serverTime;

		public override PendingNotification[] GenerateNotifications()
		{
			if (_gameSettings == null || _questsGroupWarehouse == null || _serverTime == null)
			{
				return null;
			}

			QuestGroup questGroup = _questsGroupWarehouse.Find("FREE-GACHAS");
			if (questGroup == null)
			{
				return null;
			}

			List<PendingNotification> list = new List<PendingNotification>();
			foreach (KeyValuePair<string, Quest> valuePair in questGroup.Quests)
			{
				PendingNotification pendingNotification = CreateFreeGachaNotification(valuePair.Value);
				if (pendingNotification == null)
				{
					continue;
				}
				list.Add(pendingNotification);
			}

			if (list.Count > 0)
			{
				return list.ToArray();
			}

			return null;
		}

		private PendingNotification CreateFreeGachaNotification(Quest quest)
		{
			// Unlike the daily quest generator, claim state is not checked; any incomplete quest
			// counts.
			if (quest.IsCompleted)
			{
				return null;
			}

			// E.g. start 1000, target 14400, now 5000 gives 1000 + 14400 - 5000 = 10400 seconds
			// left.
			int timeLeft = quest.StartTime + quest.GetTargetValue(0) - this._serverTime.GetServerTimestamp();
			if (timeLeft < 0)
			{
				return null;
			}

			string appName = this._gameSettings.APP_NAME;
			// Delays under 5 seconds are raised to 5 so an imminent pull is still scheduled.
			double fireDate = Mathf.Max(timeLeft, 5);
			string localize = LocalizationSystem.Localize("NA_FREE_GACHA_TITLE", LocalizationSystem.ECategory.NATIVE);
			string localize2 = LocalizationSystem.Localize("NA_FREE_GACHA_TICKER", LocalizationSystem.ECategory.NATIVE);
			string id = "FREE_GACHA";
			return new PendingNotification(appName, localize, localize2, id, fireDate, -1, false);
		}
	}
}
