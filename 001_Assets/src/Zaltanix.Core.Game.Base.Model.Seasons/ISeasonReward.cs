namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public interface ISeasonReward
    {
        string Id { get; }
        int Rank { get; }

        void AssociateWith(SeasonRewardStaticModel data);
    }
}
