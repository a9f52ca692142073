/*
 * Shows a popup that offers a premium resource, with a formatted quantity and a localized gems
 * description over a dark background shown and hidden instantly. Callers may register a cancel
 * callback. The buy and close buttons both hide the popup and then invoke that callback, and
 * buying first switches the UI to the shop. Hiding clears the stored callback, so both handlers
 * copy it to a local before hiding.
 */
#pragma warning disable 0649

using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Resources;
using DoozyUI;
using TMPro;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using zaltanix.ui;
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.BaseCamps;
using zaltanix.generic;
using Zaltanix.Core.Analytics.Adjust;

namespace Zaltanix.Zombies.UI.Menus
{
    public class BuyPremiumPopup : PopupMenu
    {
        // References -----------------------------------------------------------------------------
        [SerializeField]
        private DoozyUI.UIElement _darkBackground;

        [SerializeField]
        private TextMeshProUGUI _descriptionLabel;

        [SerializeField]
        private Image _resourceIcon;

        [SerializeField]
        private TextMeshProUGUI _resourceLabel;

        [SerializeField]
        private Button _buyButton;

        // Variables ------------------------------------------------------------------------------
        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private MenuProvider _menuProvider;

        /// <summary>
        /// Optional caller callback, run after either button hides the popup. It is reset to null
        /// whenever the popup hides.
        /// </summary>
        private ResourcesController.OnResourceProvided _cancelCallback;

        // Events ---------------------------------------------------------------------------------
        public void SetCancelCallback(ResourcesController.OnResourceProvided cancelCallback)
        {
            _cancelCallback = cancelCallback;
        }

        public void SetResources(string resourceId, int resourceQuantity)
        {
            // Quantity is formatted with the "N0" pattern, which gives no decimal places.
            _resourceLabel.text = resourceQuantity.ToDotSeparated("N0");
            _descriptionLabel.text = LocalizationSystem.Localize("UI_BUY_PREMIUM_POPUP_DESCRIPTION_gems", LocalizationSystem.ECategory.UI);
        }

        // MenuBase Methods -----------------------------------------------------------------------
        protected override void InitializeMenu()
        {
        }
        protected override void CleanMenu()
        {
        }
        protected override void ShowMenu()
        {
            _darkBackground.Show(instant: true);
        }
        protected override void HideMenu()
        {
            // Clearing here stops a callback from an earlier opening from running on a later one.
            _cancelCallback = null;

            _darkBackground.Hide(instant: true);
        }

        public void OnBuyButtonClick()
        {
            // The shop transition happens before the popup hides and before the callback runs.
            uo.TransitionTo(UIController.EState.Shop);
            
            // HideMenu nulls the field, so the callback is copied first; the copy is what runs
            // after Hide.
            ResourcesController.OnResourceProvided cancelCallback = _cancelCallback;

            Hide(instant: true);

            if (cancelCallback != null)
            {
                cancelCallback();
            }
        }

        public override void OnCloseButtonClick()
        {
                ResourcesController.OnResourceProvided cancelCallback = _cancelCallback;

            Hide(instant: true);

            if (cancelCallback != null)
            {
                cancelCallback();
            }
        }
    }
}
