/*
 * Decides whether to open the horde event reward claim menu. If the menu opens, the task completes
 * only when that menu reports it has finished. The popup is wanted only when the UI is not
 * currently in the season claim state, the guided tutorial is done, and the local inbox holds at
 * least one EVENT_REWARD_MESSAGE. Every other path completes at once.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Game;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Zombies.Systems.Tutorial;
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
    public class TaskShowClaimEventRewardsPopup : zaltanix.taskmanager.Task
    {
        [Inject]
        private MenuProvider _menuProvider;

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

        [Inject]
        private UIController _uiController;

        protected override void DoStart()
        {
            // dontRunAgain is set before any branch, so it holds whether or not the popup opens.
            dontRunAgain = true;
            if (HasToShowPopUp())
            {
                var hordeEventClaimRewardMenu = _uiController.GetMenuAssociatedToState(UIController.EState.ClaimEvent) as HordeEventClaimRewardsMenu;

                // A missing or differently typed menu gives null from the as-cast, and completing
                // here keeps the task from staying pending.
                if (hordeEventClaimRewardMenu == null)
                {
                    Complete();
                    return;
                }

                // This assignment replaces any earlier callback, so this task is the one completed
                // when the menu finishes.
                hordeEventClaimRewardMenu.OnFinished = () => Complete();

                _uiController.TransitionTo(UIController.EState.ClaimEvent);
            }
            else
            {
                Complete();
            }
        }

        private bool HasToShowPopUp()
        {
            // While the UI is in the season claim state, the event popup is not shown.
            var chechSeasonMenu = (_uiController.CurrentState == UIController.EState.ClaimSeason);

            if (chechSeasonMenu)
            {
                return false;
            }

            if (!_tutorialSystem.IsTutorialGuidedFinished)
            {
                return false;
            }

            InBoxModel inbox = _gameDynamicModel.GetInbox();

            // Only message types are checked, and an empty inbox gives false.
            foreach (KeyValuePair<string, Message> item in inbox.messages)
            {
                Message message = item.Value;
                if (message.type == "EVENT_REWARD_MESSAGE")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
