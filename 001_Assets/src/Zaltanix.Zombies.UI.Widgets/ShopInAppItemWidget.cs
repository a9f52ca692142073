/*
 * Shows one real-money shop offer and runs its purchase. A caller sets the offer with
 * SetInAppModel and, optionally, a success callback, then calls Enable, which fills the name,
 * amount, price text, icon, background colors and badges from that model. A price button click
 * shows a loading popup and hands the offer to the in-app system. Its result comes back to
 * OnPurchaseFinished, which closes the popup and then shows an error popup, or plays collect
 * effects and the callback, or opens the gacha opening menu when prizes came back. Disable clears
 * the model and callback so the widget can be reused.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Gachas;
using Zaltanix.Zombies.Model.Purchases;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.calls.inapp;
using zaltanix.gacha;
using zaltanix.inapp;
using zaltanix.ui;
using DoozyUI;
using Doozy.Runtime.UIManager.Containers;
using Doozy.Runtime.UIManager.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{

    public class ShopInAppItemWidget : MonoBehaviour
    {

        [Header("References")]
        public LocalizedLabel _nameLabel;
        public Image _iconBackground;
        public Image _icon;
        public TextMeshProUGUI _quantityLabel;
        public PriceButton _priceButton;
        public Button _infoButton;
        public DoozyUI.UIElement _extraInfoWidget;
        public LocalizedLabel _extraInfoLabel;

        [Header("Resources")]
        public Color materialsColor;
        public Sprite materialsBackgroundSprite;
        public Sprite materialsIconSprite;
        public Color suppliesColor;
        public Sprite suppliesBackgroundSprite;
        public Sprite suppliesIconSprite;
        public Color charactersCurrencyColor;
        public Sprite charactersCurrencyBackgroundSprite;
        public Sprite charactersCurrencyIconSprite;
        public Color gemsColor;
        public Sprite gemsBackgroundSprite;
        public Sprite gemsIconSprite;
        public Color gemsCostColor;
        /// <summary>
        /// The offer on display, set by SetInAppModel and cleared by Disable. Enable, the click
        /// handler and the purchase result handler all read it, so it must be set before any of
        /// them runs.
        /// </summary>
        public InAppStaticModel InAppModel { get; private set; }

        [SerializeField] private GameObject _mostPopularObject;
        [SerializeField] private GameObject _bestOfferObject;
        
        [Inject] private IInAppSystem _inAppSystem;
        [Inject] private INativeInAppSystem _nativeInAppSystem;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private IconManager _iconManager;
        [Inject] private GachaSpinSystem _gachaSpinSystem;
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private zaltanix.coreserver.controllers.ServerTimeController _timeServer;
        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject] private GachaSystem _gachaSystem;

        /// <summary>
        /// Invoked on a purchase result of 1, after the collect effects. Null means nothing is
        /// called.
        /// </summary>
        private Action _purchaseSuccessCallback;


        public void SetInAppModel(InAppStaticModel model)
        {
            InAppModel = model;
        }

        public void SetPurchaseSuccessCallback(Action purchaseSuccessCallback)
        {
            _purchaseSuccessCallback = purchaseSuccessCallback;
        }

        /// <summary>
        /// Must be called after SetInAppModel, because every step reads InAppModel. If field
        /// injection left _menuProvider null, it is first resolved from the Zenject container so
        /// that later popup lookups work.
        /// </summary>
        public void Enable()
        {
            if (_menuProvider == null)
            {
                _menuProvider = InjectionSystem.Zenject.Resolve<MenuProvider>();
            }

            _nameLabel.key = InAppModel.id.ToUpper();
            _nameLabel.Localize();

            _quantityLabel.text = InAppModel.amount1.ToDotSeparated();

            // The store price is used only when native products have loaded and this offer's sku
            // is among them. Otherwise the text is built from pseudoprice with a dollar sign in
            // front.
            if (_nativeInAppSystem.areNativeInAppsLoaded && _nativeInAppSystem.nativeInApps.ContainsKey(InAppModel.sku))
            {
                var nativeInApp = _nativeInAppSystem.nativeInApps[InAppModel.sku];

                if (string.IsNullOrEmpty(nativeInApp.currencySymbol))
                {
                    _priceButton.priceLabel.text = nativeInApp.price;
                }
                else
                {
                    _priceButton.priceLabel.text = nativeInApp.currencySymbol + " " + nativeInApp.priceValue.ToDotSeparated("N2");
                }
            }
            else
            {
                _priceButton.priceLabel.text = "$ " + InAppModel.pseudoprice.ToDotSeparated();
            }

            // The info button and its extra-info panel are hidden together. The null check lets
            // layouts without an info button skip this step.
            if (_infoButton != null)
            {
                _infoButton.gameObject.SetActive(false);

                _extraInfoWidget.Hide(true);
            }

            // The icon comes from the gem pack set, chosen by the amount of the first resource
            // (index 0), whatever kind that resource is.
            _icon.sprite = _iconManager.GetGemPack(InAppModel.GetResourceAmount(0));

            // The background sprite, background tint and amount color depend on the first
            // resource. Gems use gemsCostColor for the amount and the other listed kinds use
            // white. An unlisted resource clears the background sprite.
            switch (InAppModel.resource1)
            {
                case "gems":

                    _quantityLabel.color = gemsCostColor;

                    _iconBackground.sprite = gemsBackgroundSprite;
                    _iconBackground.color = gemsColor;

                    break;
                case "materials":

                    _quantityLabel.color = Color.white;

                    _iconBackground.sprite = materialsBackgroundSprite;
                    _iconBackground.color = materialsColor;

                    break;
                case "supplies":

                    _quantityLabel.color = Color.white;

                    _iconBackground.sprite = suppliesBackgroundSprite;
                    _iconBackground.color = suppliesColor;

                    break;
                case "characters_currency":

                    _quantityLabel.color = Color.white;

                    _iconBackground.sprite = charactersCurrencyBackgroundSprite;
                    _iconBackground.color = charactersCurrencyColor;

                    break;
                default:

                    _iconBackground.sprite = null;

                    break;
            }

            // When both flags are set, most_popular takes precedence and only that badge is shown.
            if (InAppModel.most_popular)
            {
                _mostPopularObject.SetActive(true);
                _bestOfferObject.SetActive(false);
            }
            else if (InAppModel.best_offer)
            {
                _mostPopularObject.SetActive(false);
                _bestOfferObject.SetActive(true);
            }         
        }

        public void Disable()
        {
            // Clearing the callback stops a recycled widget from calling its previous owner's
            // success handler.
            InAppModel = null;
            _purchaseSuccessCallback = null;
        }

        /// <summary>
        /// The loading popup stays up until OnPurchaseFinished hides it. The string "Shop" is
        /// passed along with the offer.
        /// </summary>
        public void OnPriceButtonClick()
        {
            var loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");

            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_LOADING", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize();
            loadingPopup.Show();

            _inAppSystem.Purchase(InAppModel, "Shop", OnPurchaseFinished);
        }

        /// <summary>
        /// Toggles the panel based on its current isVisible state, so repeated clicks alternate
        /// between show and hide.
        /// </summary>
        public void OnInfoButtonClick()
        {
            if(_extraInfoWidget.isVisible)
            {
                _extraInfoWidget.Hide();
            }
            else
            {
                _extraInfoWidget.Show();
            }
        }

        /// <summary>
        /// Hides the loading popup, then branches on call.result. A result of 2 shows the error
        /// popup and -1 does nothing more. A result of 1 plays one collect effect for each resource
        /// slot not equal to "-", then fires the success callback. The prize check below runs
        /// whatever the result, so returned prizes open the gacha menu in any case. This reads
        /// InAppModel, so the model must still be set when the callback arrives.
        /// </summary>
        private void OnPurchaseFinished(CallInApp call)
        {
            var loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");

            loadingPopup.Hide();
             
            switch (call.result)
            {
                case 2:

                    OnPurchaseError();

                    break;
                case -1:

                    break;
                case 1:

                    if (InAppModel.resource1 != "-")
                    {
                        _resourcesController.ShowCollectFX(InAppModel.resource1, transform.position);
                    }

                    if (InAppModel.resource2 != "-")
                    {
                        _resourcesController.ShowCollectFX(InAppModel.resource2, transform.position);
                    }

                    if (InAppModel.resource3 != "-")
                    {
                        _resourcesController.ShowCollectFX(InAppModel.resource3, transform.position);
                    }

                    if (_purchaseSuccessCallback != null)
                    {
                        _purchaseSuccessCallback();
                    }

                    break;
            }

            if (call.prizes != null && call.prizes.Length > 0)  // Esto seria cuando me devuelve gachAS
            {
                LaunchGacha(call.prizes);
            }
        }

        /// <summary>
        /// Takes the id of the first spin whose gacha matches the offer's gacha, then looks that
        /// spin up through GetGachaSpin. If the lookup returns null, nothing is shown.
        /// </summary>
        private void LaunchGacha(GachaPrizesModel[] prizes)
        {
            var gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
            var gachaId = string.Empty;

            foreach (var kvp in _gameStaticModel.spins)
            {
                if (kvp.Value.gacha == InAppModel.gacha)
                {
                    gachaId = kvp.Value.id;
                    break;
                }
            }

            var gachaSpin = (GachaSpinStaticModel)_gameStaticModel.GetGachaSpin(gachaId);

            if (gachaSpin == null) return;

            // The box sprite name is the last path segment of the spin's texture. For example,
            // "chests/premium/box_a" gives "box_a".
            var splitText = gachaSpin.texture.Split("/".ToCharArray());
            var boxSprite = string.Empty;

            if (splitText.Length > 0)
            {
                boxSprite = splitText[splitText.Length - 1];
            }

            gachaOpeningMenu.Context = "Shop";
            // GachaId is set to the offer's id, not the spin id. The spin id is used only for
            // analytics.
            gachaOpeningMenu.GachaId = InAppModel.id;
            gachaOpeningMenu.Box = boxSprite;
            gachaOpeningMenu.Prizes = _gachaSystem.ConvertFromLegacy(prizes);
            gachaOpeningMenu.Initialize();
            // The analytics event is sent between Initialize and Show. It uses the spin's id and
            // the fixed flow Shop, Gachas, Purchased.
            SendPurchaseSuccessAnalytics(gachaSpin);
            gachaOpeningMenu.Show();
        }

        /// <summary>
        /// Hides the loading popup again, then reuses the confirmation popup as a message box: no
        /// accept callback is attached and the cancel button is disabled.
        /// </summary>
        private void OnPurchaseError()
        {
            var loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");

            loadingPopup.Hide();

            var confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(null);
            confirmationPopup.SetDescription(Language.Get("UI_PURCHASE_ERROR", "UI"));
            confirmationPopup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
            confirmationPopup.DisableCancelButton();
            confirmationPopup.Show();
        }

        private void SendPurchaseSuccessAnalytics(GachaSpinStaticModel gacha)
        {
            // No conditions are attached to the event.
            var conditions = new Dictionary<string, string>();
            var flow = new[] { "Shop", "Gachas", "Purchased" };
            var designEvent = new DesignEvent(gacha.id, conditions, flow);
            _analyticsProvider.SendEvent(designEvent);
        }
    }
}
