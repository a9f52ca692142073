using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public interface ISeason : IEnumerable<ISeasonReward>
    {
        string Id { get; }
        int RestartBaseElo { get; }
        int StartTime { get; }
        int EndTime { get; }

        void AssociateWith(SeasonStaticModel data);
    }
}
