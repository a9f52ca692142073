/*
 * Builds local push notifications for daily quest renewal. GenerateNotifications finds the
 * "24H-QUESTS" group, reads a period in hours from its manager parameter, and asks
 * CreateDailyQuestNotification for one notification per quest, dropping quests that yield null.
 * When nothing qualifies it returns null rather than an empty array.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Model.Quests;
using zaltanix.corebase;
using zaltanix.localpushnotification;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.LocalPush
{
	public class LocalPushDailyQuests : LocalPushNotificationGenerator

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

			QuestGroup questGroup = _questsGroupWarehouse.Find("24H-QUESTS");
			if (questGroup == null)
			{
				return null;
			}

			int period;
			// A non-numeric manager parameter skips every quest, so the method falls through to
			// null.
			bool validPeriod = int.TryParse(questGroup.ManagerParameter, out period);
			if (validPeriod)
			{
				List<PendingNotification> list = new List<PendingNotification>();
				foreach (KeyValuePair<string, Quest> valuePair in questGroup.Quests)
				{
					PendingNotification pendingNotification = CreateDailyQuestNotification(valuePair.Value, period);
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
			}

			return null;
		}

		private PendingNotification CreateDailyQuestNotification(Quest quest, int period)
		{
			// Only quests that are both completed and claimed are waiting to renew.
			if (!quest.IsCompleted || !quest.IsClaimed)
			{
				return null;
			}
			// Renewal is start time plus period hours; e.g. start 1000, period 24, now 50000 gives
			// 1000 + 86400 - 50000 = 37400 seconds left.
			int timeLeft = quest.StartTime + period * 3600 - this._serverTime.GetServerTimestamp();
			if (timeLeft < 0)
			{
				return null;
			}

			string appName = this._gameSettings.APP_NAME;
			// A renewal due in under 5 seconds is still scheduled, 5 seconds out.
			double fireDate = Mathf.Max(timeLeft, 5);
			string localize = LocalizationSystem.Localize("NA_DAILY_QUEST_RENEWED_TITLE", LocalizationSystem.ECategory.NATIVE);
			string localize2 = LocalizationSystem.Localize("NA_DAILY_QUEST_RENEWED_TICKER", LocalizationSystem.ECategory.NATIVE);
			string id = "DAILY_QUEST_RENEWED";
			return new PendingNotification(appName, localize, localize2, id, fireDate, -1, false);
		}
	}
}
