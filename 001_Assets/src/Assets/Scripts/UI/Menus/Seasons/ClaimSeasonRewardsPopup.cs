/*
 * Shows the season-end reward popup and claims the reward. InitializeMenu must run before
 * ShowMenu: it picks the current season, initializes child IInitializable components and collects
 * the IColorable children. ShowMenu passes the elo stored in the inbox's season-reward message to
 * the arena widget, chooses a tier setup from the user's arena rank, paints the colorables and
 * sets the box sprite. The claim button sends a CallInBoxClaim for that message behind a loading
 * popup. On a valid reply it opens GachaOpeningMenu with the converted prizes, the tier's box
 * model and OnGachaEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Bakeds;
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Enums;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Base;
using Zaltanix.Core.Game.Base.Base.Inbox;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Controllers.Gacha;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Gacha;
using Zaltanix.Zombies.Model.Rooms.Upgrades;
using Zaltanix.Zombies.Services.Rewards.Gacha;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.inbox;
using zaltanix.ui;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.UI.Menus.Seasons
{    
    public class ClaimSeasonRewardsPopup : Menu
    {
        /// <summary>
        /// Tier visuals in the same order as the rewards of a season; SelectTierSetup indexes this
        /// array by reward position.
        /// </summary>
        [SerializeField] private RewardTierSetup[] _setups;
        [SerializeField]private Image _boxImage;
        [SerializeField] private ArenaInfoWidget _arenaInfoWidget;
        [Inject]
        private UserController _userController;
        [Inject] private IWarehouse<ISeason> _seasonsWarehouse;
        [Inject] private SeasonSystem _seasonSystem;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private SnapshotCamera _snapshotCamera;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;
        [Inject] private CallInBoxClaim.Factory _callInBoxClaimFactory;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private UserModel _userModel;
        [Inject] private GachaSystem _gachaSystem;
        
        /// <summary>
        /// Handed to GachaOpeningMenu as its finish action; CleanMenu clears it.
        /// </summary>
        public Action OnGachaEnd;

        private ISeason _currentSeason;
        private IColorable[] _colorables;
        private RewardTierSetup _setup;

        protected override void ShowMenu()
        {
            _snapshotCamera.TakeSnapshot();
            _mainCamera.Camera.enabled = false;

            Message rewardMessage = FindRewardMessage();
            // Elo falls back to -1 when there is no reward message, no elo entry, or a value that
            // is not an integer. Example: "1520" gives 1520 and "abc" gives -1.
            int elo = -1;
            if (rewardMessage != null && rewardMessage.body.extra.ContainsKey("elo") && int.TryParse(rewardMessage.body.extra["elo"], out elo))
            {
                _arenaInfoWidget.Refresh(elo);
            }
            else
            {
                _arenaInfoWidget.Refresh(-1);
            }

            // The arena widget is refreshed even without a season; only the tier visuals are
            // skipped.
            if (_currentSeason == null)
            {
                Debug.LogError("Trying to show the ClaimRewards with no season.");
                return;
            }
            
            _setup = SelectTierSetup(_currentSeason);
            
            // With no matching tier, colors and the box sprite stay unchanged, and the claim later
            // passes a null box.
            if (_setup != null)
            {
                foreach (IColorable colorable in _colorables)
                {
                    colorable.Paint(_setup.color);
                }
                
                _boxImage.sprite = _assetProvider.ProvideResourceByName<Sprite>(_setup.boxImage);    
            }
        }

        protected IEnumerator WaitForSeasonData()
        {
            yield return null;
        }

        protected override void HideMenu()
        {
            _mainCamera.Camera.enabled = true;
        }

        protected override void InitializeMenu()
        {
            RefreshCurrentSeason();
            
            var components = GetComponentsInChildren<IInitializable>();
            foreach (var component in components)
            {
                component.Initialize();
            }
            _colorables = GetComponentsInChildren<IColorable>();
        }

        protected void RefreshCurrentSeason()
        {
            // Keeps the last non-null season in warehouse order; if there is none, the previous
            // value stays.
            foreach (var season in _seasonsWarehouse)
            {
                if (season == null) continue;
                _currentSeason = season;
            }
        }
        
        protected override void CleanMenu()
        {
            OnGachaEnd = null;
        }

        /// <summary>
        /// Returns the setup at the position of the first season reward whose Rank equals the
        /// user's arena rank, or null if none matches. Example: ranks 1, 2, 3 and arena rank 2 give
        /// _setups[1]; _setups must be at least that long.
        /// </summary>
        private RewardTierSetup SelectTierSetup(ISeason season)
        {
            var personalElo = _userController.GetElo();
            int tierIndex = 0;
            IEnumerable<ISeasonReward> rewards = _seasonSystem.SelectRewards(_userController.GetIdUser(), season.Id);
            
            foreach (ISeasonReward reward in season)
            {
                if (reward.Rank == _userModel.arena_rank)
                {
                    return _setups[tierIndex];
                }
                tierIndex++;
            }

            return null;
        }

        
        /// <summary>
        /// Returns the first SeasonReward message in inbox enumeration order, or null if there is
        /// none.
        /// </summary>
        private Message FindRewardMessage()
        {
            InBoxModel inbox = _gameDynamicModel.GetInbox();
            foreach (var keyPair in inbox.messages)
            {
                Message message = keyPair.Value;
                if (message.GetType() == Message.MessageType.SeasonReward)
                {
                    return message;
                }
            }

            return null;
        }

        public void OnClaimRewardButtonClicked()
        {
            
            // The message is looked up again at click time rather than reused from ShowMenu.
            Message message = FindRewardMessage();
            if (message == null)
            {
                Debug.LogError("No reward message found in inbox");
                uo.TransitionTo(UIController.EState.Management);
                return;
            }
            
            uo.TransitionTo(UIController.EState.Management);
            
            var popup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);
            popup.SetDescription(LocalizationSystem.Localize("UI_OPENING_BOX", LocalizationSystem.ECategory.UI));
            popup.Show(false);
            
            var call = _callInBoxClaimFactory.CreateCall() as CallInBoxClaim;
            if (call == null)
            {
                Debug.LogError("Failed to create Claim call.");
                Hide(false);
                return;
            }
            call.MessageId = message.id;
            // Both the success and failure handlers hide the loading popup. The prize menu opens
            // only if it exists, the reply is a CallInBoxClaim, and at least one prize came back.
            call.Call(reply =>
            {
                popup.Hide(false);
                GachaOpeningMenu menu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
                if (menu == null)
                {
                    Debug.LogError("Failed to get a menu to show prizes.");
                    return;
                }

                var casted = reply as CallInBoxClaim;
                if (casted == null)
                {
                    Debug.LogError("Reply is not of the appropriate type");
                    return;
                }

                if (casted.prizes == null || casted.prizes.Count < 1)
                {
                    Debug.LogError("No gacha or empy gachas is associated with this reward.");
                    return;
                }

                menu.Context = "Seasons";
                menu.GachaId = "Rewards";
                menu.OnFinishAction = OnGachaEnd; 
                menu.Box = _setup != null ? _setup.boxModel : null;
                menu.Prizes = _gachaSystem.ConvertFromLegacy(casted.prizes.ToArray());
                menu.Initialize();
                menu.Show(false);
            }, reply =>
            {
                popup.Hide(false);
            });
            // The popup hides right after sending the call, without waiting for the reply.
            Hide(false);
        }

        [Serializable]
        class RewardTierSetup
        {
            public Color color;
            public string boxImage;
            public string boxModel;
        }
    }
}
