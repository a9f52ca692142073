using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class Season : ISeason
    {
        [Inject] private IWarehouse<ISeasonReward> _rewardsWarehouse;

        private SeasonStaticModel _data;

        public string Id
        {
            get { return _data.id; }
        }

        public int RestartBaseElo
        {
            get { return _data.restart_base_elo; }
        }

        public int StartTime
        {
            get { return _data.start_date; }
        }

        public int EndTime
        {
            get { return _data.end_date; }
        }

        public void AssociateWith(SeasonStaticModel data)
        {
            _data = data;
        }

        public IEnumerator<ISeasonReward> GetEnumerator()
        {
            if (_data.rewards == null)
            {
                yield break;
            }

            foreach (string rewardId in _data.rewards)
            {
                ISeasonReward reward = _rewardsWarehouse.Find(rewardId);
                if (reward != null)
                {
                    yield return reward;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
