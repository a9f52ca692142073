namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonStaticModel
    {
        public string id;
        public int restart_base_elo;
        public int start_date;
        public int end_date;
        public string[] rewards;
    }
}
