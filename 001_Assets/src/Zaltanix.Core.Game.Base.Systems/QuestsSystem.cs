using System;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.Statistics;
using zaltanix.coreserver.calls.quests;
using zaltanix.coreserver.controllers;
using Zenject;

namespace Zaltanix.Core.Game.Base.Systems
{
    public class QuestsSystem
    {
        private const string CheckStatistic = "CHECK_STAT";

        [Inject] private StatisticsSystem _statisticsSystem;
        [Inject] private ServerTimeController _timeController;
        [Inject] private CallQuestsClaim.Factory _callQuestsClaimFactory;

        public int GetCurrentProgress(string checkType, string context, string parameter, int initialValue)
        {
            switch (checkType)
            {
                case CheckStatistic:
                    return Math.Max(0, _statisticsSystem.GetValue(context, parameter) - initialValue);
            }
            return 0;
        }

        public bool IsQuestCompleted(Quest quest)
        {
            if (quest.IsCompleted)
            {
                return true;
            }
            if (quest.Template.resolved_at_server || quest.ChecksCount == 0)
            {
                return false;
            }

            for (int i = 0; i < quest.ChecksCount; ++i)
            {
                int current = GetCurrentProgress(quest.GetCheckType(i), quest.GetContext(i), quest.GetParameter(i), quest.GetInitialValue(i));
                if (current < quest.GetTargetValue(i))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsQuestAvailable(QuestGroup group, Quest quest)
        {
            int now = _timeController.Time;
            if (group.Template != null)
            {
                if (now < group.Template.start_date)
                {
                    return false;
                }
                if (group.Template.end_date > 0 && now >= group.Template.end_date)
                {
                    return false;
                }
            }
            return group.Quests.ContainsKey(quest.Id) && quest.StartTime <= now;
        }

        public void Claim(QuestGroup group, Quest quest, Action<CallQuestsClaim> onOk, Action<CallQuestsClaim> onFail)
        {
            CallQuestsClaim call = _callQuestsClaimFactory.Create();
            call.QuestGroup = group.Id;
            call.QuestId = quest.Id;
            call.Call(reply =>
            {
                quest.IsClaimed = true;
                onOk?.Invoke(call);
            }, reply => onFail?.Invoke(call));
        }
    }
}
