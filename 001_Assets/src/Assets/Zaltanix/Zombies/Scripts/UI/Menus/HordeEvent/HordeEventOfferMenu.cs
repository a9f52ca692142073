/*
 * Shows the offer for the first running horde event and lets the player buy its gacha spin.
 * RefreshEventModel loads the event and its spin, and then fills the bonus widgets, the price and
 * the chest sprite. ShowMenu resets and plays an entrance tween, which also swaps the main camera
 * for a snapshot. It then starts a per-second Refresh that updates the countdown and closes the
 * menu once the event stops running. Buying goes through a level check, a confirmation popup, a
 * date-window check, a resource check and the spin launch. The spin launch ends in
 * OnPurchaseSuccess, which opens the gacha opening menu, or in OnPurchaseError, which shows an
 * error popup, and both send analytics.
 */
using System;
using System.Collections.Generic;
using zaltanix;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.gachas;
using zaltanix.gacha;
using zaltanix.ui;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.Gachas;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using Object = UnityEngine.Object;
using GachaSpinStaticModel = Zaltanix.Zombies.Model.Gachas.GachaSpinStaticModel;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventOfferMenu : Menu
    {      
        /// <summary>
        /// Main camera injected by the "mainCamera" id; AnimateMenu disables its Camera once a
        /// snapshot is taken, and HideMenu turns it back on.
        /// </summary>
        [Inject(Id = "mainCamera")]
        private Zaltanix.Zombies.Utils.CameraBoxedZoom _mainCamera;

        [Inject]
        private Zaltanix.Zombies.Utils.SnapshotCamera _snapshotCamera;

        [Inject]
        private IAssetProvider _assetProvider;

        [Inject]
        private IGameStaticModel _gameStaticModel;

        [Inject]
        private HordeEventSystem _hordeEventSystem;

        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private ServerTimeController _serverTimeController;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private GachaSpinSystem _gachaSpinSystem;

        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        [Inject]
        private IMessageBus _messageBus;

        [Inject]
        private GachaSystem _gachaSystem;

        [SerializeField]
        private OfferRewardWidget _staticReward;

        [SerializeField]
        private OfferRewardWidget[] _bonusRewards;

        [SerializeField]
        private PriceButton _priceButton;

        [SerializeField]
        private Image _gachaChest;

        [SerializeField]
        private TextMeshProUGUI _timeLeftLabel;

        /// <summary>
        /// Duration in seconds of each scale-in step of the entrance sequence (the gacha chest and
        /// the close button).
        /// </summary>
        [SerializeField]
        private float _scaleTime = 0.26f;

        /// <summary>
        /// Duration in seconds of each slide step of the entrance sequence (title, static reward,
        /// temporal rewards, footer).
        /// </summary>
        [SerializeField]
        private float _moveTime = 0.425f;

        [SerializeField]
        private RectTransform _titleTransform;

        [SerializeField]
        private RectTransform _footerTransform;

        [SerializeField]
        private RectTransform _closeButtonTransform;
        
        [SerializeField]
        private RectTransform _staticRewardTransform;
        
        [SerializeField]
        private RectTransform _temporalRewardsTransform;

        [SerializeField]
        private RectTransform _gachaTransform;

        /// <summary>
        /// Event being offered, taken either from BindModel or from the first running event in
        /// RefreshEventModel.
        /// </summary>
        private HordeEventModel _model;

        /// <summary>
        /// Gacha spin of the current event; supplies the price, the chest texture path, the sale
        /// window and the id sent to the spin launch.
        /// </summary>
        private GachaSpinStaticModel _spin;

        protected override void CleanMenu()
        {

        }

        protected override void HideMenu()
        {
            // Restores the main camera that the entrance tween switched off after taking the
            // snapshot.
            _mainCamera.Camera.enabled = true;
        }

        protected override void InitializeMenu()
        {
            RefreshEventModel();
        }

        private void RefreshEventModel()
        {
            // Replaces whatever BindModel stored; if no event is running, _model becomes null and
            // nothing below is filled.
            _model = _hordeEventSystem.GetFirstRunningEvent();
            
            if (_model != null){
                SetStaticBonus();
                SetBonus();

                // The cast yields null for a spin of another type, in which case the price label
                // and chest sprite keep their previous values.
                _spin = _gameStaticModel.GetGachaSpin(_model.Spin) as GachaSpinStaticModel;
                if(_spin != null){
                    _priceButton.priceLabel.text = _spin.amount.ToDotSeparated();
                    _gachaChest.sprite = _assetProvider.ProvideResourceByName<Sprite>(_spin.texture);
                }
            }
        }

        protected override void ShowMenu()
        {
            // Only reloads when the event or spin is missing, so a model bound earlier is kept if
            // its spin was already resolved.
            if (_model == null || _spin == null)
                RefreshEventModel();
            un.Play("offer_sound", AudioSystem.ECategory.SFX, 1f, AudioSystem.EPlayMode.Normal, AudioSystem.EPriority.Normal);
            // The reset must come before AnimateMenu so every tween starts from the off-screen
            // positions.
            ResetMenuAnimation();
            AnimateMenu();
            // May close the menu at once if the event has ended since the model was loaded.
            Refresh();

            _messageBus.Notify(new HordeEventOfferMenuShownEvent(_model));
        }

        protected override void SubscribeInternal()
        {
            // Ticks Refresh every server second while subscribed, which keeps the countdown
            // current and closes the menu when the event ends.
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        protected override void UnsubscribeInternal()
        {
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        public override void BindModel(IModel model)
        {
            _model = (HordeEventModel)model;
        }

        public void OnBuyButtonCallback()
        {
            // The required level shown is LevelRequired plus one, e.g. a LevelRequired of 4
            // displays 5 in the notification.
            if (!_hordeEventSystem.HasEnoughLevel(_model)){
                var text = string.Format(LocalizationSystem.Localize("UI_NOT_ENOUGH_LEVEL"), _model.LevelRequired+1);
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, text, text);
                return;
            }

            var confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            // Accepting leads to OnPurchaseButtonClicked; the cancel button stays enabled but has
            // no callback.
            confirmationPopup.SetAcceptCallback(OnPurchaseButtonClicked);
            confirmationPopup.SetCancelCallback(null);
            confirmationPopup.SetResourcesData(_spin.resource, _spin.amount);
            confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_IN_GAME_CONFIRMATION"));
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT"));
            confirmationPopup.SetCancelText(LocalizationSystem.Localize("UI_CANCEL"));
            confirmationPopup.EnableCancelButton();
            confirmationPopup.Show();
        }

        private void OnPurchaseButtonClicked()
        {
            DateTime serverTime = _serverTimeController.GetServerTime();
            // Both bounds are exclusive, so a server time exactly equal to start_date or end_date
            // is treated as outside the sale window.
            if(_spin.start_date < serverTime && serverTime < _spin.end_date)
                _resourcesController.CheckResource(_spin.resource, _spin.amount, () =>
                {               
                    LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
                    loadingPopup.SetLocalPosition(Vector3.zero);
                    loadingPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_LOADING"));
                    loadingPopup.Initialize();
                    loadingPopup.Show();

                    // The result comes back asynchronously through OnPurchaseSuccess or
                    // OnPurchaseError, and both of them hide this loading popup.
                    _gachaSpinSystem.LaunchSpin(_spin.id, OnPurchaseSuccess, OnPurchaseError);
                    // The purchase event is sent right after the launch request, before the server
                    // reports success or failure.
                    _messageBus.Notify(new HordeEventPurchaseEvent(_model, _model.CurrentLevel));
                });
            else
                OnPurchaseError(ErrorCodes.SpinInvalidDate);
        }

        private void OnPurchaseSuccess(GachaPrizesModel[] legacyPrizes)
        {
            // Fetches the loading popup by the same name used in OnPurchaseButtonClicked so that
            // the popup shown there gets hidden.
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide();

            GachaPrizeModel[] prizes = _gachaSystem.ConvertFromLegacy(legacyPrizes);

            GachaOpeningMenu gachaOpening = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");

            string boxName = string.Empty;
            // The box name is the last segment of the chest texture path, e.g. "Chests/Gold" gives
            // "Gold".
            string[] chestNameSplit = _spin.texture.Split("/".ToCharArray());
            if(chestNameSplit.Length > 0)
                boxName = chestNameSplit[chestNameSplit.Length - 1];

            // Sends one analytic for each static bonus item that appears among the won prizes,
            // reporting the level as CurrentLevel plus one.
            foreach(ItemStaticModel item in _model.StaticBonusTemplateItems)
                if(HasStaticBonusItem(item.id, prizes))
                    SendStaticBonusItemObtainedAnalytic(_model.Template.id, item.id, _model.CurrentLevel+1);

            // The context, id, prizes and box are set before Initialize so the opening menu is
            // built from them.
            gachaOpening.Context = "HordeEvent";
            gachaOpening.GachaId = _model.Spin;
            gachaOpening.Prizes = prizes;
            gachaOpening.Box = boxName;
            gachaOpening.Initialize();
            SendPurchaseSuccessAnalytics(_spin);

            gachaOpening.Show();
        }                

        private void OnPurchaseError(int errorCode)
        {           
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide();
            ConfirmationPopup confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(null);
            // These three spin-availability codes, including the local SpinInvalidDate, get the
            // "not available" text; every other code gets the generic purchase error.
            if (errorCode == ErrorCodes.SpinNotFound ||
                errorCode == ErrorCodes.SpinNotActive ||
                errorCode == ErrorCodes.SpinInvalidDate)
            {
                confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_GACHA_SHOP_ITEM_WIDGET_ERROR_NOT_AVAILABLE"));
            }
            else
            {
                confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_ERROR"));
            }
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT"));
            // The popup is informational only: it has a single accept button with no callback.
            confirmationPopup.DisableCancelButton();
            confirmationPopup.Show();

            SendPurchaseFailedAnalytics(_spin);
        }

        private bool HasStaticBonusItem(string staticBonusItemId, IEnumerable<GachaPrizeModel> prizes)
        {
            // Only item prizes are compared by TemplateId; other prize kinds are skipped, and an
            // empty prize list yields false.
            foreach(GachaPrizeModel prize in prizes)
            {
                ItemGachaPrizeModel itemGachaPrize = prize as ItemGachaPrizeModel;                
                if(itemGachaPrize == null)
                    continue;

                if(itemGachaPrize.TemplateId == staticBonusItemId)
                    return true; 
            }

            return false;
        }

        private void SendStaticBonusItemObtainedAnalytic(string eventTemplateId, string itemTemplateId, int currentEventLevel)
        {
            // Analytics path HordeEvent/Items/<event template id>; the event itself is named by
            // the item id and carries the event level.
            string[] itemNameTrace = new string[]
            {
                "HordeEvent",
                "Items",
                eventTemplateId
            };

            var data = new Dictionary<string, string>();

            DesignEvent eventItem = new DesignEvent(itemTemplateId, data, itemNameTrace, currentEventLevel);
            _analyticsProvider.SendEvent(eventItem);
        }

        private void SendPurchaseSuccessAnalytics(GachaSpinStaticModel gacha)
        {
            // Resource Sink
            ResourceEvent eventResource = new ResourceEvent(ResourceEvent.EType.Sink, "Event", gacha.id, gacha.amount, gacha.resource);
            _analyticsProvider.SendEvent (eventResource);

            //Horde events actions analytics
            var data = new Dictionary<string, string>();
            // Design event under HordeEvent/Gachas/Purchased, mirroring the Failed path used on
            // errors.
            var pathEventProgress = new string[] { "HordeEvent", "Gachas", "Purchased" };
            DesignEvent eventDesign = new DesignEvent(
                gacha.id,
                data,
                pathEventProgress
            );
            _analyticsProvider.SendEvent(eventDesign);
        }

        private void SendPurchaseFailedAnalytics(GachaSpinStaticModel gacha)
        {
            //Horde events purchase error analytics
            var data = new Dictionary<string, string>();
            // Same shape as the success design event but under the Failed branch.
            var pathEventProgress = new string[] { "HordeEvent", "Gachas", "Failed" };
            DesignEvent eventDesign = new DesignEvent (
                gacha.id,
                data,
                pathEventProgress
            );

            _analyticsProvider.SendEvent(eventDesign);
        }

        /// <summary>
        /// Fills the single static reward widget from the first static bonus item only; it returns
        /// early on a missing model, widget or item list.
        /// </summary>
        private void SetStaticBonus()
        {
            if(_model == null)
                return;

            if(_staticReward == null)
                return;

            if(_model.StaticBonusTemplateItems == null || _model.StaticBonusTemplateItems.Count == 0)
                return;

            // Sprites are loaded by the item id under the items sprite folder, and the labels use
            // the localization keys "IT_<id>" and "IT_DESC_<id>".
            Sprite sprite1 = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Items/" + _model.StaticBonusTemplateItems[0].id);
            _staticReward.SetIcon(sprite1);

            string localizedLabel = LocalizationSystem.Localize("IT_" + _model.StaticBonusTemplateItems[0].id, LocalizationSystem.ECategory.Items);
            string description = LocalizationSystem.Localize("IT_DESC_" + _model.StaticBonusTemplateItems[0].id, LocalizationSystem.ECategory.Items);
            _staticReward.SetValueLabel(localizedLabel);
            _staticReward.SetResourceLabel(description);
        }

        private void SetBonus()
        {
            if(_model == null)
                return;

            if(_bonusRewards == null)
                return;

            if(_model.ConsumableBonusTemplateItems == null)
                return;

            int rewardsListCount = _model.ConsumableBonusTemplateItems.Count;
            // Fills only as many widgets as there are items, e.g. 3 widgets and 5 items fill 3,
            // while 5 widgets and 2 items leave the last 3 widgets untouched.
            for(int i = 0; i < _bonusRewards.Length && i < rewardsListCount; ++i){
                Sprite sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Items/" + _model.ConsumableBonusTemplateItems[i].id);
                _bonusRewards[i].SetIcon(sprite);

                string localizedLabel = LocalizationSystem.Localize("IT_" + _model.ConsumableBonusTemplateItems[i].id, LocalizationSystem.ECategory.Items);
                string description = LocalizationSystem.Localize("IT_DESC_" + _model.ConsumableBonusTemplateItems[i].id, LocalizationSystem.ECategory.Items);
                _bonusRewards[i].SetValueLabel(localizedLabel);
                _bonusRewards[i].SetResourceLabel(description);
            }
        }

        /// <summary>
        /// The sequence runs its steps one after another: with the default times it lasts 0.4 +
        /// 2×0.26 + 4×0.425 = 2.62 s.
        /// </summary>
        private void AnimateMenu()
        {
            Ease ease = Ease.OutBack;

            Sequence sequence = DOTween.Sequence();
            
            // The chest is already at scale 0 from the reset, so this step acts as a 0.4 s pause
            // before the snapshot replaces the live main camera.
            sequence.Append(_gachaTransform.DOScale(0, 0.4f).OnComplete(() => {
                // Skips the camera swap if the menu was hidden during the pause, because HideMenu
                // would already have re-enabled the camera.
                if (IsVisible)
                {
                    _snapshotCamera.TakeSnapshot();
                    _mainCamera.Camera.enabled = false;
                }
            }));
            sequence.Append(_gachaTransform.DOScale(1, _scaleTime).SetEase(ease));
            sequence.Append(_titleTransform.DOAnchorPosY(0, _moveTime).SetEase(ease));
            // Slides the static reward from -1000 (set in ResetMenuAnimation) to -350, and the
            // next step slides the temporal rewards from 1000 to 0.
            sequence.Append(_staticRewardTransform.DOLocalMoveX(-350, _moveTime).SetEase(ease));
            sequence.Append(_temporalRewardsTransform.DOLocalMoveX(0, _moveTime).SetEase(ease));
            sequence.Append(_footerTransform.DOAnchorPosY(0, _moveTime).SetEase(ease));
            sequence.Append(_closeButtonTransform.DOScale(1, _scaleTime).SetEase(ease));
            
            sequence.Play();
        }

        /// <summary>
        /// Puts every animated element at its tween start point: scaled to zero, above or below the
        /// screen by Screen.height, or 1000 units to either side.
        /// </summary>
        private void ResetMenuAnimation()
        {
            _gachaTransform.localScale = Vector3.zero;
            _closeButtonTransform.localScale = Vector3.zero;
            _titleTransform.localPosition = new Vector2(0, Screen.height);
            _staticRewardTransform.localPosition = new Vector2(-1000, 0);
            _temporalRewardsTransform.localPosition = new Vector2(1000, 0);
            _footerTransform.localPosition = new Vector2(0, -Screen.height-500);
        }

        private void OnSecondElapsed(IMessageBusEvent eventData)
        {
            Refresh();
        }

        private void Refresh()
        {
            // Closes the menu as soon as there is no event or it is no longer running, which also
            // stops further updates for a finished event.
            if (_model == null || !_hordeEventSystem.IsEventRunning(_model))
            {
                OnCloseButtonClick();
                return;
            }
            
            // Shows the remaining time until the event finishes, formatted for reading.
            _timeLeftLabel.text = _hordeEventSystem.CalculateTimeToFinish(_model).ToReadableTime();
        }
    }
}
