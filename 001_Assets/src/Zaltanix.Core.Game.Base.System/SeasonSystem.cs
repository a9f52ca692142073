using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using Zenject;

namespace Zaltanix.Core.Game.Base.System
{
    public class SeasonSystem
    {
        [Inject] private IWarehouse<ISeason> _seasonsWarehouse;
        [Inject] private ServerTimeController _timeController;
        [Inject(Id = "localplayer")] private UserModel _userModel;

        public IEnumerable<ISeasonReward> SelectRewards(string userId, string seasonId)
        {
            List<ISeasonReward> rewards = new List<ISeasonReward>();
            ISeason season = _seasonsWarehouse.Find(seasonId);
            if (season == null || userId != _userModel.id_user)
            {
                return rewards;
            }

            foreach (ISeasonReward reward in season)
            {
                if (reward.Rank == _userModel.arena_rank)
                {
                    rewards.Add(reward);
                }
            }
            return rewards;
        }

        public bool HasStarted(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            return season != null && _timeController.Time >= season.StartTime;
        }

        public bool HasFinished(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            return season == null || _timeController.Time >= season.EndTime;
        }

        public bool IsPreSeason(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            return season != null && _timeController.Time < season.StartTime;
        }

        public int CalculateSecondsRemaining(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            return season == null ? 0 : global::System.Math.Max(0, season.EndTime - _timeController.Time);
        }

        public int CalculatePreSeasonSecondsRemaining(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            return season == null ? 0 : global::System.Math.Max(0, season.StartTime - _timeController.Time);
        }
    }
}
