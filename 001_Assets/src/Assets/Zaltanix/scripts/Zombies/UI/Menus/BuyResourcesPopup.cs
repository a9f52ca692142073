/*
 * Shows a popup offering to buy a quantity of a resource. The caller fills the resource row with
 * SetResources and the price with SetPrice, and registers buy and cancel callbacks. The buy button
 * or the close button then hides the popup and runs the matching callback. The dark backdrop is
 * shown and hidden together with the menu, and hiding drops both callbacks, so each setup serves
 * only one showing.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Zaltanix.Zombies.Controllers.Resources.ResourcesController;

namespace Zaltanix.Zombies.UI.Menus
{
    public class BuyResourcesPopup : PopupMenu
    {
        [SerializeField] private DoozyUI.UIElement _darkBackground;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private Image _resourceIcon;
        [SerializeField] private TextMeshProUGUI _resourceLabel;
        [SerializeField] private PriceButton _buyButton;
        [Inject] private IColorLibrary _colorLibrary;

        /// <summary>
        /// Run after the buy button hides the popup; HideMenu sets it back to null.
        /// </summary>
        private OnResourceProvided _buyCallback;
        private OnResourceProvided _cancelCallback;

        [Inject] private zaltanix.corebase.user.UserController _userController;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private zaltanix.buildings.BuildingsController _buildingsController;
        [Inject] private IconManager _iconManager;
        [Inject] private UIController _uiController;

        public void SetBuyCallback(OnResourceProvided buyCallback)
        {
            _buyCallback = buyCallback;
        }

        public void SetCancelCallback(OnResourceProvided cancelCallback)
        {
            _cancelCallback = cancelCallback;
        }

        /// <summary>
        /// The resource id picks the icon, the label colour and the localization key; for example,
        /// id X gives the key UI_BUY_RESOURCES_POPUP_DESCRIPTION_X.
        /// </summary>
        public void SetResources(string resourceId, int resourceQuantity)
        {
            var color = _colorLibrary.GetAssociatedColor(resourceId);

            this._resourceLabel.text = resourceQuantity.ToDotSeparated();
            this._resourceIcon.sprite = this._iconManager.Get(resourceId);
            this._descriptionLabel.text = LocalizationSystem.Localize("UI_BUY_RESOURCES_POPUP_DESCRIPTION_" + resourceId);
            this._resourceLabel.color = color;
        }

        public void SetPrice(string resourceId, int resourceQuantity)
        {
            this._buyButton.priceLabel.text = resourceQuantity.ToDotSeparated();
        }

        protected override void InitializeMenu()
        {
        }

        protected override void CleanMenu()
        {
        }

        protected override void ShowMenu()
        {
            this._darkBackground.Show();
        }

        protected override void HideMenu()
        {
            // Both callbacks are dropped on hide, so they must be set again before the popup is
            // shown again.
            this._buyCallback = null;
            this._cancelCallback = null;
            this._darkBackground.Hide();
        }

        public void OnBuyButtonClick()
        {
            // The callback is read into a local before Hide, so it can still be called even when
            // hiding clears the fields through HideMenu. The null check lets the popup close when
            // no callback was set.
            var buyCallback = this._buyCallback;
            this.Hide();

            if (buyCallback != null)
            {
                buyCallback();
            }
        }

        public override void OnCloseButtonClick()
        {
            // Same pattern as the buy button: the cancel callback is taken before hiding and runs
            // only if set.
            var cancelCallback = this._cancelCallback;
            this.Hide();

            if (cancelCallback != null)
            {
                cancelCallback();
            }
        }
    }
}
