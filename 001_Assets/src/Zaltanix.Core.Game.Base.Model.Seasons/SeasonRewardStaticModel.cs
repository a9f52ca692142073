namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonRewardStaticModel
    {
        public string id;
        public int rank;
    }
}
