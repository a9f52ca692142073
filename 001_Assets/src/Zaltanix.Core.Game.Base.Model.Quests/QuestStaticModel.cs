namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestStaticModel
    {
        public string id;
        public string description;

        public string[] reward_resource;
        public int[] reward_amount;
        public string reward_gacha;

        public string[] goal_check;
        public string[] goal_context;
        public string[] goal_parameter;
        public int[] goal_value;

        public bool resolved_at_server;
    }
}
