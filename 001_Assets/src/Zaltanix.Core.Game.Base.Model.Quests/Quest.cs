using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class Quest
    {
        public class Factory : Factory<QuestStaticModel, QuestDynamicModel, Quest>
        {
        }

        public Quest(QuestStaticModel template, QuestDynamicModel data)
        {
            Template = template;
            Data = data;
        }

        public QuestStaticModel Template { get; private set; }

        public QuestDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public string DefinitionKey
        {
            get { return Template.description; }
        }

        public int StartTime
        {
            get { return Data.start_time; }
        }

        public bool IsCompleted
        {
            get { return Data.completed; }
            set { Data.completed = value; }
        }

        public bool IsClaimed
        {
            get { return Data.claimed; }
            set { Data.claimed = value; }
        }

        public bool HasRewardGacha
        {
            get { return !string.IsNullOrEmpty(Template.reward_gacha); }
        }

        public int RewardsCount
        {
            get { return Template.reward_resource == null ? 0 : Template.reward_resource.Length; }
        }

        public int ChecksCount
        {
            get { return Template.goal_check == null ? 0 : Template.goal_check.Length; }
        }

        public string GetResourceRewardId(int index)
        {
            return Template.reward_resource[index];
        }

        public int GetResourceRewardAmount(int index)
        {
            return Template.reward_amount[index];
        }

        public string GetCheckType(int index)
        {
            return Template.goal_check[index];
        }

        public string GetContext(int index)
        {
            return Template.goal_context[index];
        }

        public string GetParameter(int index)
        {
            return Template.goal_parameter[index];
        }

        public int GetTargetValue(int index)
        {
            return Template.goal_value[index];
        }

        public int GetInitialValue(int index)
        {
            return Data.goal_start_amount != null && index < Data.goal_start_amount.Length ? Data.goal_start_amount[index] : 0;
        }

        public float GetProgress(int index)
        {
            if (Data.progress == null || index >= Data.progress.Length)
            {
                return IsCompleted ? 1f : 0f;
            }
            return Data.progress[index];
        }

        public string GetVisualProgress(int index)
        {
            return Data.visual_progress != null && index < Data.visual_progress.Length ? Data.visual_progress[index] : string.Empty;
        }
    }
}
