/*
 * Shows the current season's state and its reward ladder. Show returns all pooled reward widgets,
 * then provides one per reward that the season enumerates and numbers each by position. It
 * highlights the widgets whose rewards the season system returns for the current user, and
 * subscribes to the per-second server time event. Clean empties the list, frees the pool and
 * removes that subscription. On every tick, RefreshTimeLeft switches between the no-season,
 * pre-season and running panels and updates the visible countdown or dots.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets {

    public class SeasonWidget : View<ISeason> {
        #region Fields
        [SerializeField]
        private NoSeasonWidgets _noSeasonWidgets;
        [SerializeField]
        private PreSeasonWidgets _preSeasonWidgets;
        [SerializeField]
        private SeasonRunningWidgets _seasonRunningWidgets;
        [Header("Rewards")]
        [SerializeField]
        private ObjectPool _tierRewardsPool;
        [Inject]
        private IGameStaticModel _gameStaticModel;
        [Inject]
        private SeasonSystem _seasonSystem;
        [Inject]
        private IMessageBus _messageBus;
        [Inject]
        private UserController _userController;
        #endregion
        #region Private fields
        /// <summary>
        /// Reward widgets in display order; each index matches the position passed to SetPosition.
        /// </summary>
        private List<SeasonRewardWidget> _rewardsWidgets;
        #endregion

        #region Inherited methods
        protected override void Show(ISeason model) {
            // Called with 0 so the panels are set before the first tick arrives; with no season
            // this shows a single dot.
            RefreshTimeLeft(0);

            // Releases the widgets from an earlier Show before new ones are provided.
            _tierRewardsPool.FreeAll();
            if (this._rewardsWidgets == null) {
                this._rewardsWidgets = new List<SeasonRewardWidget>();
            }
            _rewardsWidgets.Clear();
            if(model != null) {
                // The rewards returned for this user in this season; used below to decide which
                // widgets to select.
                var rewards = _seasonSystem.SelectRewards(_userController.GetIdUser(), model.Id);

                int i = 0;
                foreach (ISeasonReward reward in model) {
                    GameObject go = _tierRewardsPool.Provide();
                    var tierRewardWidget = go.GetComponent<SeasonRewardWidget>();
                    // Pooled objects without the component are skipped without advancing i, so
                    // positions stay consecutive across the widgets that are kept.
                    if (tierRewardWidget == null) {
                        continue;
                    }
                    tierRewardWidget.UpdateView(reward);
                    // SetPosition paints the colorables that the reward widget gathers in its
                    // Show; here it follows UpdateView.
                    tierRewardWidget.SetPosition(i);
                    // Clears any selection a reused widget still carries before the matching pass
                    // below.
                    tierRewardWidget.Deselect();
                    _rewardsWidgets.Add(tierRewardWidget);
                    ++i;
                }

                foreach (SeasonRewardWidget seasonRewardWidget in _rewardsWidgets) {
                    foreach (var reward in rewards) {
                        // A widget is selected when its model compares equal with == to a returned
                        // reward; if a reward appears twice, Select ignores the repeat.
                        if (seasonRewardWidget.Model == reward) {
                            seasonRewardWidget.Select();
                        }
                    }
                }
            }

            // Subscribed after the widgets are built; Clean removes this same handler.
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        public override void Clean() {
            _rewardsWidgets.Clear();
            _tierRewardsPool.FreeAll();

            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }
        #endregion

        #region Private methods

        protected void OnSecondElapsedEvent(IMessageBusEvent eventData) {
            // The event's Time drives the dot animation; the countdowns themselves are recomputed
            // by the season system.
            ServerTimeController.SecondElapsedEvent secondElapsedEvent = eventData as ServerTimeController.SecondElapsedEvent;
            RefreshTimeLeft(secondElapsedEvent.Time);
        }

        protected void RefreshTimeLeft(int currentTime) {
            // With no season the dots cycle from one to three: time 7 gives 7 % 3 + 1 = 2 dots.
            if (this.Model == null) {
                _preSeasonWidgets.container.gameObject.SetActive(false);
                _seasonRunningWidgets.container.gameObject.SetActive(false);
                _noSeasonWidgets.container.gameObject.SetActive(true);
                int n = (currentTime % 3) + 1;
                string dots = string.Empty;
                for (int i = 0; i < n; i++) {
                    dots += ".";
                }
                _noSeasonWidgets.dotsLabel.text = dots;
            } else if (_seasonSystem.HasStarted(Model.Id)) {
                _noSeasonWidgets.container.gameObject.SetActive(false);
                _preSeasonWidgets.container.gameObject.SetActive(false);
                _seasonRunningWidgets.container.gameObject.SetActive(true);
                _seasonRunningWidgets.timeLeftContainer.gameObject.SetActive(true);

                // The running panel shows Model.RestartBaseElo as an amount of the "elo" resource.
                _seasonRunningWidgets.eloResetLabel.ResourceId = "elo";
                _seasonRunningWidgets.eloResetLabel.Amount = Model.RestartBaseElo;

                // Recomputed by the season system on every tick rather than derived from the event
                // time.
                int secondsRemaining = _seasonSystem.CalculateSecondsRemaining(Model.Id);
                _seasonRunningWidgets.timeLeftLabel.text = ExtensionMethods.ToReadableTime(secondsRemaining);
            } else if (_seasonSystem.IsPreSeason(Model.Id)) {
                _noSeasonWidgets.container.gameObject.SetActive(false);
                _seasonRunningWidgets.container.gameObject.SetActive(false);
                _preSeasonWidgets.container.gameObject.SetActive(true);

                int secondsRemaining = _seasonSystem.CalculatePreSeasonSecondsRemaining(Model.Id);
                _preSeasonWidgets.timeLeftLabel.text = ExtensionMethods.ToReadableTime(secondsRemaining);
            }
        }
        #endregion

        /// <summary>
        /// Groups of inspector references, one per panel; RefreshTimeLeft switches each container
        /// on or off as a whole.
        /// </summary>
        [Serializable]
        private class NoSeasonWidgets {
            public Transform container;
            public TextMeshProUGUI dotsLabel;
        }

        [Serializable]
        private class PreSeasonWidgets {
            public Transform container;
            public TextMeshProUGUI timeLeftLabel;
            public ResourceRelatedLabel eloResetLabel;
        }

        [Serializable]
        private class SeasonRunningWidgets {
            public Transform container;
            public GameObject timeLeftContainer;
            public TextMeshProUGUI timeLeftLabel;
            public ResourceRelatedLabel eloResetLabel;
        }
    }
}
