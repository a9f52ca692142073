/*
 * Opens the season reward claim popup when the full tutorial is finished and the local inbox holds
 * any message of type REWARDS. The task then completes only when the popup's OnGachaEnd callback
 * fires. Without such a message, or when the ClaimSeason state has no ClaimSeasonRewardsPopup, the
 * task completes at once. Unlike the event reward task, this one checks IsTutorialFinished rather
 * than the guided-tutorial flag, and it does not look at the current UI state.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Game;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus.Offer;
using zaltanix.corebase.user;
using zaltanix.ui;
using UnityEngine;
using Zenject;
using Event = Zaltanix.Core.Game.Base.Model.Inbox.Event;
using Zaltanix.Zombies.UI.Menus.Seasons;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowClaimSeasonRewardsPopup : zaltanix.taskmanager.Task
    {
        [Inject]
        private UIController _uiController;

        [Inject]
        private SeasonSystem _seasonSystem;

        [Inject]
        private UserController _userController;

        [Inject]
        private IWarehouse<ISeason> _seasonsWarehouse;
        
        [Inject]
        private TutorialSystem _tutorialSystem;

        [Inject]
        private StatisticsSystem _statisticsSystem;

        [Inject(Id = "localplayer")]
        private GameDynamicModel _gameDynamicModel;

        protected override void DoStart()
        {
            dontRunAgain = true;
            if (HasToShowPopUp())
            {
                var claimSeasonMenu = _uiController.GetMenuAssociatedToState(UIController.EState.ClaimSeason) as ClaimSeasonRewardsPopup;

                // The as-cast gives null for a missing menu or another menu type, and completing
                // here keeps the task sequence moving.
                if (claimSeasonMenu == null)
                {
                    Complete();
                    return;
                }

                // This overwrites any previous handler, and the lambda captures this task.
                claimSeasonMenu.OnGachaEnd = () => Complete();

                _uiController.TransitionTo(UIController.EState.ClaimSeason);
            }
            else
            {
                Complete();
            }
        }

        private bool HasToShowPopUp()
        {
            if (!_tutorialSystem.IsTutorialFinished)
            {
                return false;
            }

            InBoxModel inbox = _gameDynamicModel.GetInbox();

            // Stops at the first REWARDS message, and an empty inbox returns false.
            foreach (KeyValuePair<string, Message> item in inbox.messages)
            {
                Message message = item.Value;
                if (message.type == "REWARDS")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
