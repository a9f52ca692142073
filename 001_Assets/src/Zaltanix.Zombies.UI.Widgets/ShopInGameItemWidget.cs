/*
 * Shows one shop offer that is paid for with in-game resources, and runs its purchase. After
 * SetInGameModel, and optionally SetPurchaseSuccessCallback, Enable works out the price. That
 * price is either the offer's fixed amount or, for worker results, the next-level build cost of
 * the building that produces that worker. Enable also styles the name, icons and price button from
 * the result and cost resources. A price click opens a confirmation popup; accepting runs a
 * resource check whose callback sends the purchase, and the result returns to OnPurchaseFinished.
 * The price from Enable is the one displayed, checked and shown in the popup, so Enable must run
 * before any click.
 */
using System;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.inapp;
using zaltanix.resources;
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

    public class ShopInGameItemWidget : MonoBehaviour
    {

        [Header("References")]
        public LocalizedLabel _nameLabel;
        public Image _iconBackground;
        public Image _icon;
        public Image _priceIcon;
        public TextMeshProUGUI _quantityLabel;
        public PriceButton _priceButton;
        public Button _infoButton;
        public DoozyUI.UIElement _extraInfoWidget;
        public LocalizedLabel _extraInfoLabel;
        public Color _suppliesBackgroundColor;
        public Color _materialsBackgroundColor;

        [Header("Resources")]
        public Color materialsColor;
        public Color materialsPressedColor;
        public Sprite materialsBackgroundSprite;
        public Sprite materialsIconSprite;
        public Color suppliesColor;
        public Color suppliesPressedColor;
        public Sprite suppliesBackgroundSprite;
        public Sprite suppliesIconSprite;
        public Color charactersCurrencyColor;
        public Color charactersCurrencyPressedColor;
        public Sprite charactersCurrencyBackgroundSprite;
        public Sprite charactersCurrencyIconSprite;
        public Color gemsColor;
        public Color gemsPressedColor;
        public Sprite gemsBackgroundSprite;
        public Sprite gemsIconSprite;
        public Color gemsIconColor;
        public Color builderColor;
        public Color builderPressedColor;
        public Sprite builderBackgroundSprite;
        public Sprite builderIconSprite;
        public Color builderIconColor;
        /// <summary>
        /// The offer on display, set by SetInGameModel, cleared by Disable and read by every later
        /// step.
        /// </summary>
        public InGameStaticModel InGameModel { get; private set; }

        [Inject] private IInGameSystem _inGameSystem;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private IColorLibrary _colorLibrary;
        [Inject] private IconManager _iconManager;
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<Building> _buildingsWarehouse;
        [Inject] private BuildingSystem _buildingsSystem;

        private Action _purchaseSuccessCallback;
        private ColorBlock _offerColorBlock;
        /// <summary>
        /// Worked out in Enable. It is shown on the button and passed to the confirmation popup and
        /// to CheckResource, but not to Purchase.
        /// </summary>
        private int _price;
        /// <summary>
        /// The building found for a worker result. It is null for non-worker results or when no
        /// building matches.
        /// </summary>
        private Building _workersGuild;
        private ResourceStaticModel _costResource;
        private ResourceStaticModel _resultResource;


        public void SetInGameModel(InGameStaticModel model)
        {
            InGameModel = model;
        }

        public void SetPurchaseSuccessCallback(Action purchaseSuccessCallback)
        {
            _purchaseSuccessCallback = purchaseSuccessCallback;
        }

        /// <summary>
        /// Requires InGameModel to be set. If injection left _menuProvider null, it is first
        /// resolved from the Zenject container.
        /// </summary>
        public void Enable()
        {
            if (_menuProvider == null)
            {
                _menuProvider = InjectionSystem.Zenject.Resolve<MenuProvider>();
            }
            
            _nameLabel.key = InGameModel.id.ToUpper();
            _nameLabel.Localize();

            _quantityLabel.text = InGameModel.amount_result.ToDotSeparated();

            if (_extraInfoWidget != null)
            {
                _extraInfoWidget.Hide(true);
            }

            // Both resource ids must exist in the static model, because _resultResource is
            // dereferenced on the next line.
            _costResource = _gameStaticModel.GetResource(InGameModel.resource);
            _resultResource = _gameStaticModel.GetResource(InGameModel.result_resource);

            // For a worker result, the price is the cost of building the next level of the first
            // building whose production at its current level is that worker resource. For example,
            // a matching building at level 2 is priced with GetBuildCost(3, 0).
            if (_resultResource.is_worker)
            {
                _workersGuild = null;

                foreach (var building in _buildingsWarehouse)
                {
                    if (building.GetResourceProduced(building.Level) == InGameModel.result_resource)
                    {
                        _workersGuild = building;
                        break;
                    }
                }

                // When no building matches, only an error is logged and _price is not assigned in
                // this call.
                if (_workersGuild == null)
                {
                    Debug.LogError("Failed to find an appropiate guild for worker type " + InGameModel.result_resource);
                }
                else
                {
                    _price = _workersGuild.GetBuildCost(_workersGuild.Level + 1, 0);
                }
            }
            else
            {
                _workersGuild = null;
                // Non-worker offers cost their fixed amount. For example, an amount of 500 shows
                // 500 on the button, and 500 is the amount checked on purchase.
                _price = InGameModel.amount;
            }

            _priceButton.priceLabel.text = _price.ToDotSeparated();

            // The item icon uses the upper-cased offer id, the same key as the name label.
            _icon.sprite = _iconManager.Get(InGameModel.id.ToUpper());

            // The background sprite and name color follow the result resource. An unlisted result
            // clears the background sprite and keeps the name's previous color.
            switch (InGameModel.result_resource)
            {
                case "gems":

                    _iconBackground.sprite = gemsBackgroundSprite;

                    _nameLabel.Color = gemsColor;

                    break;
                case "materials":
                    
                    _iconBackground.sprite = materialsBackgroundSprite;

                    _nameLabel.Color = materialsColor;

                    break;
                case "supplies":

                    _iconBackground.sprite = suppliesBackgroundSprite;

                    _nameLabel.Color = suppliesColor;

                    break;
                case "characters_currency":

                    _iconBackground.sprite = charactersCurrencyBackgroundSprite;

                    _nameLabel.Color = charactersCurrencyColor;

                    break;
                case "builder":

                    _iconBackground.sprite = builderBackgroundSprite;

                    _nameLabel.Color = builderColor;

                    break;
                default:

                    _iconBackground.sprite = null;

                    break;
            }

            // The price icon and the button colors follow the cost resource rather than the
            // result.
            _priceIcon.sprite = _iconManager.Get(InGameModel.resource);

            // Each ColorBlock uses the resource color for normal and highlighted, its pressed
            // variant when pressed, and white when disabled. A new ColorBlock starts with every
            // field at zero, so colorMultiplier is set to 1 explicitly while fadeDuration stays at
            // 0. Only gems tint the price icon. A cost resource not listed here leaves the
            // button's colors as they were.
            switch (InGameModel.resource)
            {
                case "gems":

                    var gemsColorBlock = new ColorBlock();
                    gemsColorBlock.normalColor = gemsColor;
                    gemsColorBlock.disabledColor = Color.white;
                    gemsColorBlock.highlightedColor = gemsColor;
                    gemsColorBlock.pressedColor = gemsPressedColor;
                    gemsColorBlock.colorMultiplier = 1f;

                    _offerColorBlock = gemsColorBlock;

                    _priceIcon.color = gemsIconColor;
                    _priceButton.button.colors = gemsColorBlock;

                    break;
                case "materials":

                    var materialsColorBlock = new ColorBlock();
                    materialsColorBlock.normalColor = materialsColor;
                    materialsColorBlock.disabledColor = Color.white;
                    materialsColorBlock.highlightedColor = materialsColor;
                    materialsColorBlock.pressedColor = materialsPressedColor;
                    materialsColorBlock.colorMultiplier = 1f;

                    _offerColorBlock = materialsColorBlock;

                    _priceIcon.color = Color.white;
                    _priceButton.button.colors = materialsColorBlock;

                    break;
                case "supplies":

                    var suppliesColorBlock = new ColorBlock();

                    suppliesColorBlock.normalColor = suppliesColor;
                    suppliesColorBlock.disabledColor = Color.white;
                    suppliesColorBlock.highlightedColor = suppliesColor;
                    suppliesColorBlock.pressedColor = suppliesPressedColor;
                    suppliesColorBlock.colorMultiplier = 1f;

                    _offerColorBlock = suppliesColorBlock;

                    _priceIcon.color = Color.white;
                    _priceButton.button.colors = suppliesColorBlock;

                    break;
                case "characters_currency":

                    var charactersCurrencyColorBlock = new ColorBlock();
                    charactersCurrencyColorBlock.normalColor = charactersCurrencyColor;
                    charactersCurrencyColorBlock.disabledColor = Color.white;
                    charactersCurrencyColorBlock.highlightedColor = charactersCurrencyColor;
                    charactersCurrencyColorBlock.pressedColor = charactersCurrencyPressedColor;
                    charactersCurrencyColorBlock.colorMultiplier = 1f;

                    _offerColorBlock = charactersCurrencyColorBlock;

                    _priceIcon.color = Color.white;
                    _priceButton.button.colors = charactersCurrencyColorBlock;

                    break;
            }
        }

        public void Disable()
        {
            // Clears the model and callback so a reused widget keeps neither from its last offer.
            // _price and _workersGuild keep their values until the next Enable.
            InGameModel = null;
            _purchaseSuccessCallback = null;
        }

        /// <summary>
        /// The shared confirmation popup is set up from scratch on every click. Accept leads to
        /// OnPurchaseAccepted, cancel has no callback, and SetResourcesData receives the cost
        /// resource and _price.
        /// </summary>
        public void OnPriceButtonClick()
        {
            var confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(OnPurchaseAccepted);
            confirmationPopup.SetResourcesData(InGameModel.resource, _price);
            confirmationPopup.SetCancelCallback(null);
            confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_IN_GAME_CONFIRMATION", LocalizationSystem.ECategory.UI));
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            confirmationPopup.SetCancelText(LocalizationSystem.Localize("UI_CANCEL", LocalizationSystem.ECategory.UI));
            confirmationPopup.EnableCancelButton();
            confirmationPopup.Show();
        }

        /// <summary>
        /// The purchase is sent only from inside the callback given to CheckResource, so that check
        /// decides whether and when it runs. The check uses _price, which for worker offers is the
        /// build cost worked out locally, while Purchase receives just the model and "Shop".
        /// </summary>
        public void OnPurchaseAccepted()
        {
            _resourcesController.CheckResource(InGameModel.resource, _price, delegate ()
            {
                _inGameSystem.Purchase(InGameModel, "Shop", OnPurchaseFinished);                
            });
        }

        /// <summary>
        /// Toggles the extra-info panel based on its current isVisible state.
        /// </summary>
        public void OnInfoButtonClick()
        {
            if (_extraInfoWidget.isVisible)
            {
                _extraInfoWidget.Hide();
            }
            else
            {
                _extraInfoWidget.Show();
            }
        }

        /// <summary>
        /// FAIL shows the error popup and CANCELED does nothing. SUCCESS plays the collect effect
        /// for the result resource at this widget's position, then invokes the success callback.
        /// This reads InGameModel, so the model must still be set when the result arrives.
        /// </summary>
        private void OnPurchaseFinished(PURCHASE_RESULT result)
        {
            switch(result)
            {
                case PURCHASE_RESULT.FAIL:
                    
                    OnPurchaseError();

                    break;
                case PURCHASE_RESULT.CANCELED:

                    break;
                case PURCHASE_RESULT.SUCCESS:

                    _resourcesController.ShowCollectFX(InGameModel.result_resource, transform.position);

                    if (_purchaseSuccessCallback != null)
                    {
                        _purchaseSuccessCallback();
                    }

                    break;
            }
        }

        /// <summary>
        /// Reuses the confirmation popup as a plain message: no accept callback is attached and the
        /// cancel button is disabled.
        /// </summary>
        private void OnPurchaseError()
        {
            var confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(null);
            confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_PURCHASE_ERROR", LocalizationSystem.ECategory.UI));
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            confirmationPopup.DisableCancelButton();
            confirmationPopup.Show();
        }
    }
}
