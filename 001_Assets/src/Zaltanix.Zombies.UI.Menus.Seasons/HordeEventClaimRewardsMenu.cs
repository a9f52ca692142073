/*
 * Shows the reward for a finished horde event, taken from the first inbox message of type
 * "EVENT_REWARD_MESSAGE". InitializeMenu finds that message and looks up the event and the reward
 * static model from the ids in its extras. ShowMenu takes a snapshot, turns off the main camera
 * and fills the tier widget; HideMenu turns the camera back on. The claim button sends an inbox
 * claim call for the message, and on success opens GachaOpeningMenu with the returned prizes,
 * passing OnFinished on as its finish action.
 */
using System;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Zombies.Model.HordeEvent;
using Zenject;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Game;
using zaltanix.coreserver.calls.inbox;
using zaltanix.ui;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.Systems.Gacha;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Menus.Seasons
{
    public class HordeEventClaimRewardsMenu : Menu
    {
        #region Fields

        [SerializeField] private HordeEventTierRewardWidget _rewardWidget;
        [SerializeField] private LocalizedLabel _titleLabel;

        [Inject] private IWarehouse<HordeEventModel> _eventsWarehouse;
        [Inject] private SnapshotCamera _snapshotCamera;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;
        [Inject] private CallInBoxClaim.Factory _callInBoxClaimFactory;

        [Inject] private GameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private MenuProvider _menuProvider;

        [Inject] private GachaSystem _gachaSystem;

        /// <summary>
        /// All three are set by InitializeMenu. _message stays null when the inbox has no reward
        /// message.
        /// </summary>
        private Message _message;
        private HordeEventModel _hordeEvent;
        private HordeEventRewardStaticModel _reward;

        /// <summary>
        /// Invoked at once when the menu is shown or claimed before initialization; otherwise
        /// handed to the gacha opening menu so it runs when the prizes have been shown.
        /// </summary>
        public Action OnFinished;

        #endregion

        #region Protected Methods

        protected override void ShowMenu()
        {
            if (!IsInitialized)
            {
                OnFinished?.Invoke();
                return;
            }

            // The snapshot is taken before the main camera is disabled, and HideMenu turns the
            // camera back on.
            _snapshotCamera.TakeSnapshot();
            _mainCamera.Camera.enabled = false;

            // The reward's own position and the event's score are set first and then overwritten
            // by int.TryParse from the message extras "position" and "totalScore".
            int positionn = _reward.position;
            int.TryParse(_message.body.extra["position"], out positionn);

            int scoremain = _hordeEvent != null ? _hordeEvent.Score : 0;
            int.TryParse(_message.body.extra["totalScore"], out scoremain);
            // Tier Widget
            _rewardWidget.SetDataScore(_reward, scoremain, positionn);
            _rewardWidget.Initialize();

            ///Event Title
            if (_hordeEvent != null)
            {
                _titleLabel.key = _hordeEvent.TitleKey;
                _titleLabel.Localize();
            }
        }

        protected override void HideMenu()
        {
            _mainCamera.Camera.enabled = true;
            _rewardWidget.Clean();
        }

        protected override void InitializeMenu()
        {
            _message = FindEventRewardMessage();
            if (_message == null)
            {
                return;
            }

            // The event may not be in the warehouse, so later code checks _hordeEvent for null.
            // The reward is still looked up by "rewardId".
            _hordeEvent = _eventsWarehouse.Find(_message.body.extra["eventId"]);

            _reward = _gameStaticModel.GetHordeEventReward(_message.body.extra["rewardId"]);
            if (_hordeEvent == null)
            {
                return;
            }
        }

        protected override void CleanMenu()
        {
        }

        #endregion

        #region Public Methods

        public void OnRewardsButtonClick()
        {
            // Binds the current event, which may be null, to the HordeEventReward state before
            // moving to it.
            _uiController.BindModelToState(_hordeEvent, UIController.EState.HordeEventReward);
            _uiController.TransitionTo(UIController.EState.HordeEventReward);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the first matching message in the inbox dictionary's enumeration order, or null
        /// when there is none.
        /// </summary>
        private Message FindEventRewardMessage()
        {
            InBoxModel inBox = _gameDynamicModel.GetInbox();
            foreach (var message in inBox.messages)
            {
                if (message.Value.type == "EVENT_REWARD_MESSAGE")
                {
                    return message.Value;
                }
            }

            return null;
        }

        public void OnClaimRewardButtonClicked()
        {
            if (!IsInitialized)
            {
                OnFinished?.Invoke();
                return;
            }

            Message message = FindEventRewardMessage();
            if(message == null)
            {
                Debug.LogError("No reward message found in inbox");
                return;
            }

            // The UI moves to Management before the claim starts, so the loading and gacha menus
            // open over that state.
            _uiController.TransitionTo(UIController.EState.Management);

            // Loading popup
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Initialize();
            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_OPENING_BOX", LocalizationSystem.ECategory.UI));
            loadingPopup.Show(false);

            // The cast with 'as' gives null if the factory returns another call type, which is
            // handled just below.
            CallInBoxClaim call = _callInBoxClaimFactory.CreateCall() as CallInBoxClaim;

            if (call == null)
            {
                Debug.LogError("Failed to create Claim call.");
                Hide(false);                
                return;
            }

            call.MessageId = message.id;

            // The success callback hides the loader and then checks in order for the menu, the
            // reply type and a non-empty prize list; each failure logs an error and stops.
            call.Call(delegate (zaltanix.coreserver.calls.CallBase reply)
            {
                loadingPopup.Hide(false);

                GachaOpeningMenu gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");

                if (gachaOpeningMenu == null)
                {
                    Debug.LogError("Failed to get a menu to show prizes.");
                    return;
                }

                CallInBoxClaim claimReply = reply as CallInBoxClaim;

                if (claimReply == null)
                {
                    Debug.LogError("Reply is not of the appropriate type");
                    return;
                }

                if (claimReply.prizes == null || claimReply.prizes.Count < 1)
                {
                    Debug.LogError("No gacha or empy gachas is associated with this reward.");
                    return;
                }

                var gachaPrizeModel = _gachaSystem.ConvertFromLegacy(claimReply.prizes.ToArray());

                // The box name is the last path segment of gacha_texture, so "boxes/gold_box"
                // gives "gold_box"; the value "none" is replaced with "event_box".
                var content = _reward.gacha_texture.Split("/".ToCharArray());
                var box = string.Empty;
                if (content.Length > 0)
                    box = content[content.Length - 1];
                if (box == "none")
                    box = "event_box";

                gachaOpeningMenu.Box = box;
                gachaOpeningMenu.Context = "HordeEvent";
                gachaOpeningMenu.GachaId = "Rewards";
                gachaOpeningMenu.Prizes = gachaPrizeModel;
                gachaOpeningMenu.OnFinishAction = OnFinished;

                gachaOpeningMenu.Initialize();
                gachaOpeningMenu.Show(false);
            },
            delegate (zaltanix.coreserver.calls.CallBase reply)
            {
                loadingPopup.Hide(false);
            });

            // This runs right after the call is issued, not inside its callbacks.
            Hide(false);
        }

        #endregion
    }
}
