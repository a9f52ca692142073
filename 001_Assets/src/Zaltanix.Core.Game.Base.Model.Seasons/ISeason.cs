using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public interface ISeason : IEnumerable<ISeasonReward>
    {
        string Id { get; }
        int RestartBaseElo { get; }

        void AssociateWith(SeasonStaticModel data);
    }
}
