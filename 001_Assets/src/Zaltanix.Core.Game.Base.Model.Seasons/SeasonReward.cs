namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonReward : ISeasonReward
    {
        private SeasonRewardStaticModel _data;

        public string Id
        {
            get { return _data.id; }
        }

        public int Rank
        {
            get { return _data.rank; }
        }

        public void AssociateWith(SeasonRewardStaticModel data)
        {
            _data = data;
        }
    }
}
