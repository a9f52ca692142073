using zaltanix.corebase;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonRewardsWarehouse : DataWarehouse<ISeasonReward>
    {
        protected override bool ResolveReferences(ISeasonReward model)
        {
            return true;
        }
    }
}
