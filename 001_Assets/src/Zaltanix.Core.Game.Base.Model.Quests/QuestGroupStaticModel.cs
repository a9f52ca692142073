namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestGroupStaticModel
    {
        public string id;
        public int start_date;
        public int end_date;
        public bool active_on_register;
        public int active_quests;
        public string manager;
        public string manager_parameter;
        public string[] quests;
    }
}
