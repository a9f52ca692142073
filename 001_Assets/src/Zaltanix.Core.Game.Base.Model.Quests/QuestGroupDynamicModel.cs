namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestGroupDynamicModel
    {
        public string id;
        public string template_id;
        public int start_date;
        public int refresh_time;
        public string[] quests;
    }
}
