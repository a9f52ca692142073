/*
 * Shows one gacha spin offer in the store and runs its purchase flow. InitializeWidget fills the
 * labels and image from GachaModel, which must be set first. Clicking the price opens a
 * confirmation popup. Accepting it checks the server time window, then the resource check, then
 * shows a loading popup and launches the spin. Success hides the loading popup, opens the gacha
 * opening menu and sends analytics. Errors hide the loading popup, show an error popup and send a
 * failure event. CleanWidget clears the model and the callback so the widget can be reused.
 */
using TMPro;
using Zaltanix.Zombies.Controllers.Resources;
using Zenject;
using Zaltanix.Zombies.Model.Gachas;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;
using zaltanix.gacha;
using zaltanix.ui;
using Zaltanix.Zombies.Utils;
using zaltanix.coreserver.controllers;
using System;
using zaltanix.coreserver.calls.gachas;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using System.Collections.Generic;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class StoreGachaItemWidget : Widget
    {
        #region Editor Fields

        [SerializeField]
        TextMeshProUGUI _nameLabel;

        [SerializeField]
        ResourceRelatedLabel _priceLabel;

        /// <summary>
        /// All of these are hidden on every initialization, and only as many as the model lists
        /// guaranteed rarities for are shown again.
        /// </summary>
        [SerializeField]
        RarityRelatedLabel[] _guaranteedCharacterLabels;

        [SerializeField]
        ResourceRelatedLabel[] _guaranteedResourceLabels;

        [SerializeField]
        RarityRelatedLabel _totalAmountLabel;

        [SerializeField]
        Image _featuredImage;

        #endregion

        #region Injects

        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private ServerTimeController _serverTimeController;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private GachaSpinSystem _gachaSpinSystem;

        [Inject]
        private IAssetProvider _assetProvider;

        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        [Inject]
        private GachaSystem _gachaSystem;

        #endregion

        /// <summary>
        /// Every step from initialization through purchase and analytics reads this, so it must
        /// stay set while a spin is in flight.
        /// </summary>
        public GachaSpinStaticModel GachaModel { get; set; }
        public Action OnPurchaseSuccessAction { get; set; }

        protected override void InitializeWidget()
        {
            // Without the model nothing can be shown, so the widget logs and keeps its previous
            // label contents.
            if (GachaModel == null) {
                Debug.LogError(string.Concat("Widget ", this, " needs the GachaModel to be sFet before initializing"));
                return;
            }

            _nameLabel.text = LocalizationSystem.Localize(GachaModel.id, LocalizationSystem.ECategory.GachaSpins);
            _priceLabel.ResourceId = GachaModel.resource;
            _priceLabel.Amount = GachaModel.amount;
            // The total label is fixed to the "characters" resource at Common rarity; only its
            // amount comes from the model.
            _totalAmountLabel.ResourceId = "characters";
            _totalAmountLabel.Rarity = ERarity.Common;
            _totalAmountLabel.Amount = GachaModel.characters_amount;

            // Stops at the shortest of the three arrays. For example, 3 labels with 2 resources
            // and 2 amounts fills labels 0 and 1, and label 2 keeps whatever it showed before.
            for (var i = 0; i < _guaranteedResourceLabels.Length && i < GachaModel.guaranteed_resource.Length && i < GachaModel.guaranteed_resource_amount.Length; i++)
            {
                _guaranteedResourceLabels[i].ResourceId = GachaModel.guaranteed_resource[i];
                _guaranteedResourceLabels[i].Amount = GachaModel.guaranteed_resource_amount[i];
            }

            // Hiding everything first means a reused widget never keeps character labels from a
            // previous model that this model doesn't fill.
            for (var i = 0; i < _guaranteedCharacterLabels.Length; i++) {
                _guaranteedCharacterLabels[i].gameObject.SetActive(false);
            }

            _featuredImage.sprite = _assetProvider.ProvideResourceByName<Sprite>(GachaModel.texture);

            // If either guaranteed-character array is missing, the method ends here with all
            // character labels hidden; the name, price and image are already set.
            if (GachaModel.guaranteed_characters_amount == null)
                return;
            if (GachaModel.guaranteed_characters_rarity == null)
                return;

            // The loop is bounded by the rarity array and the label count, and index i is also
            // read from the amounts array.
            for (var i = 0; i < GachaModel.guaranteed_characters_rarity.Length && i < _guaranteedCharacterLabels.Length; i++)
            {
                string rarity = GachaModel.guaranteed_characters_rarity [i];
                int amount = GachaModel.guaranteed_characters_amount [i];

                RarityRelatedLabel guaranteedCharacterLabel = _guaranteedCharacterLabels [i];
				// The rarity string is turned into ERarity, with Common passed as the fallback
				// value.
				guaranteedCharacterLabel.Rarity = rarity.ToEnum(ERarity.Common);
                guaranteedCharacterLabel.Amount = amount;

				guaranteedCharacterLabel.gameObject.SetActive (true);
            }
        }

        protected override void CleanWidget()
        {
            GachaModel = null;
            OnPurchaseSuccessAction = null;
        }

        /// <summary>
        /// The confirmation shows the price. Accepting it runs OnPurchaseButtonClicked; cancelling
        /// has no callback of its own.
        /// </summary>
        public void OnPriceButtonClicked()
        {
            var popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);
            popup.SetAcceptCallback(OnPurchaseButtonClicked);
            popup.SetCancelCallback(null);
            popup.SetResourcesData(GachaModel.resource, GachaModel.amount);
            popup.SetDescription(LocalizationSystem.Localize("UI_IN_GAME_CONFIRMATION", LocalizationSystem.ECategory.UI));
            popup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            popup.SetCancelText(LocalizationSystem.Localize("UI_CANCEL", LocalizationSystem.ECategory.UI));
            popup.EnableCancelButton();
            popup.Show();
        }

        private void OnPurchaseButtonClicked()
        {
            DateTime now = _serverTimeController.GetServerTime();
            // Server time is compared strictly at both ends, so a spin exactly at start_date or
            // end_date is rejected. Outside the window it goes straight to the error path, which
            // shows the "not available" message.
            if (GachaModel.start_date < now && now < GachaModel.end_date)
            {
                // The loading popup and the spin run only inside the callback that CheckResource
                // is given.
                _resourcesController.CheckResource(GachaModel.resource, GachaModel.amount, () =>
                    {
                        var popup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
                        popup.SetLocalPosition(Vector3.zero);
                        popup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_LOADING", LocalizationSystem.ECategory.UI));
                        popup.Initialize();
                        popup.Show();

                        // The spin result comes back through OnPurchaseSuccess or OnPurchaseError.
                        _gachaSpinSystem.LaunchSpin(GachaModel.id, OnPurchaseSuccess, OnPurchaseError);
                    }
                );
            }
            else
            {
                OnPurchaseError(global::zaltanix.ErrorCodes.SpinInvalidDate);
            }
        }

        private void OnPurchaseSuccess(GachaPrizesModel[] prizes)
        {
            // Closes the loading popup opened before LaunchSpin.
            var loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide();

            var gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
            // The box name is the last path segment of the texture. "Gachas/Boxes/gold_box" gives
            // "gold_box", and a texture with no slash is used whole.
            var splitedTexture = GachaModel.texture.Split("/".ToCharArray());
            string box = string.Empty;
            if (splitedTexture.Length > 0)
                box = splitedTexture[splitedTexture.Length - 1];
            
            // The context, id, box and converted prizes are all assigned before Initialize so the
            // menu builds from them.
            gachaOpeningMenu.Context = "Shop";
            gachaOpeningMenu.GachaId = GachaModel.id;
            gachaOpeningMenu.Box = box;
            gachaOpeningMenu.Prizes = _gachaSystem.ConvertFromLegacy(prizes);
            
            gachaOpeningMenu.Initialize();

            // Analytics are sent before the opening menu is shown.
            SendPurchaseSuccessAnalytics(GachaModel);

            gachaOpeningMenu.Show();

        }

        /// <summary>
        /// This is also called directly for an invalid date, where no loading popup was opened;
        /// Hide is still called on it.
        /// </summary>
        private void OnPurchaseError(int errorCode)
        {
            var loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide();
            var popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);
            popup.SetAcceptCallback(null);
            // These three codes mean the offer itself is unavailable and get their own message.
            // Any other code gets the generic purchase error.
            if (errorCode == global::zaltanix.ErrorCodes.SpinNotFound ||
                errorCode == global::zaltanix.ErrorCodes.SpinNotActive ||
                errorCode == global::zaltanix.ErrorCodes.SpinInvalidDate)
            {
                popup.SetDescription(LocalizationSystem.Localize("UI_GACHA_SHOP_ITEM_WIDGET_ERROR_NOT_AVAILABLE", LocalizationSystem.ECategory.UI));
            }
            else
                popup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_ERROR", LocalizationSystem.ECategory.UI));
            popup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            // The popup has only an accept button and no accept callback.
            popup.DisableCancelButton();
            popup.Show();

            SendPurchaseFailedAnalytics(GachaModel);
        }

        #region Analytics

        /// <summary>
        /// Sends two events. The first is a resource sink for the price, using the model's amount
        /// and resource with "Shop" as the source. The second is a design event under the path
        /// Shop/Gachas/Purchased keyed by the gacha id.
        /// </summary>
        private void SendPurchaseSuccessAnalytics(GachaSpinStaticModel gacha)
        {
            var resourceEvent = new ResourceEvent(
                ResourceEvent.EType.Sink,
                "Shop",
                GachaModel.id,
                GachaModel.amount,
                GachaModel.resource
                );
            _analyticsProvider.SendEvent(resourceEvent);

            IDictionary<string, string> gachaDictionary = new Dictionary<string, string>
            {
            };
            IList<string> gachaIdList = new string[]
            {
                "Shop",
                "Gachas",
                "Purchased"
            };
            var gachaEvent = new DesignEvent(gacha.id, gachaDictionary, gachaIdList);
            _analyticsProvider.SendEvent(gachaEvent);
        }

        /// <summary>
        /// On failure only a design event under Shop/Gachas/Failed is sent, with no resource event,
        /// since the spin did not go through.
        /// </summary>
        private void SendPurchaseFailedAnalytics(GachaSpinStaticModel gacha)
        {
            IDictionary<string, string> gachaDictionary = new Dictionary<string, string>
            {
            };
            IList<string> gachaIdList = new string[]
            {
                "Shop",
                "Gachas",
                "Failed"
            };
            var gachaEvent = new DesignEvent(gacha.id, gachaDictionary, gachaIdList);
            _analyticsProvider.SendEvent(gachaEvent);
        }

        #endregion
    }
}
