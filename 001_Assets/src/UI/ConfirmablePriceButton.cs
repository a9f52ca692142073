/*
 * Shows a price with an optional label and icon, and requires two steps to buy: a first press
 * swaps the price button for a confirm button, and a second press runs the purchase callback.
 * ShowResourceCost or ShowCurrencyCost fills in the label, icon, price and callbacks.
 * AskForConfirmation then enters the waiting state, and ConfirmPurhcase or CancelPurchase leaves
 * it and brings the price button back. While waiting, Update checks every left click and cancels
 * the purchase when the pointer is not over the widget. Pointer enter and exit events track
 * whether the pointer is inside.
 */
using System;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ConfirmablePriceButton : Widget, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Set by AskForConfirmation and cleared by ConfirmPurhcase and CancelPurchase;
        /// ProcessInput ignores clicks while it is false.
        /// </summary>
        public bool IsWaitingConfirmation { get; private set; }

        [SerializeField]
        private LocalizedLabel _label;
        [SerializeField]
        private Button _priceButton;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private TextMeshProUGUI _priceLabel;
        [SerializeField]
        private Button _confirmButton;

        [Inject]
        private IconManager _iconManager;
        [Inject]
        private IAssetProvider _assetProvider;

        /// <summary>
        /// All three callbacks are replaced on each Show call. CleanWidget clears only
        /// _confirmAction, so the waiting and cancel callbacks stay until the next Show call
        /// overwrites them.
        /// </summary>
        private Action _confirmAction;
        private Action _waitingConfirmationAction;
        private Action _cancelAction;

        private RectTransform _rectTransform;

        private bool _isPointerInside = false;

        /// <summary>
        /// Shows the resource icon and does not pass a currency symbol, so the price is shown with
        /// default number formatting and no symbol.
        /// </summary>
        public void ShowResourceCost(float price, string resourceId, string textKey, Action onPurchaseConfirmed, Action onWaitingConfirmation = null, Action onCancelAction = null)
        {
            _waitingConfirmationAction = onWaitingConfirmation;
            _cancelAction = onCancelAction;

            RefreshLabel(textKey);
            RefreshIcon(resourceId);
            RefreshPrice(price);
            RefreshPurchaseConfirmedAction(onPurchaseConfirmed);
        }

        public void ShowCurrencyCost(float price, string currencySymbol, string textKey, Action onPurchaseConfirmed, Action onWaitingConfirmation = null, Action onCancelAction = null)
        {
            _waitingConfirmationAction = onWaitingConfirmation;
            _cancelAction = onCancelAction;

            RefreshLabel(textKey);
            // An empty id makes RefreshIcon hide the icon, since a currency price is shown by its
            // symbol instead.
            RefreshIcon(string.Empty);
            RefreshPrice(price, currencySymbol);
            RefreshPurchaseConfirmedAction(onPurchaseConfirmed);
        }

        /// <summary>
        /// With an empty symbol the price uses plain float ToString. With a symbol, the symbol, a
        /// space and the price formatted with the N2 pattern are joined; for example "€" and 4.5
        /// give "€ " followed by the two-decimal form of 4.5.
        /// </summary>
        void RefreshPrice(float price, string currencySymbol = "")
        {
            if (string.IsNullOrEmpty(currencySymbol))
            {
                _priceLabel.text = price.ToString();
            }
            else
            {
                _priceLabel.text = string.Format("{0} {1}", currencySymbol, price.ToDotSeparated("N2"));
            }
        }

        /// <summary>
        /// An empty key hides the label and leaves its old key in place; any other key is set and
        /// localized at once.
        /// </summary>
        void RefreshLabel(string textKey)
        {
            if (string.IsNullOrEmpty(textKey))
            {
                _label.gameObject.SetActive(false);
                return;
            }
            else
            {
                _label.gameObject.SetActive(true);
            }

            _label.key = textKey;
            _label.Localize();
        }

        /// <summary>
        /// The icon manager is tried first, then a sprite loaded by name from the resource icon
        /// folder. If neither returns a sprite, the icon is hidden rather than shown with an old or
        /// missing sprite.
        /// </summary>
        void RefreshIcon(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                _icon.gameObject.SetActive(false);
                return;
            }
            else
            {
                _icon.gameObject.SetActive(true);
            }

            Sprite sprite = _iconManager.Get(resourceId);

            if (sprite == null)
            {
                sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Icons/Resources/" + resourceId);
            }

            if (sprite == null)
            {
                _icon.gameObject.SetActive(false);
            }
            else
            {
                _icon.sprite = sprite;
            }
        }

        /// <summary>
        /// Hides the price button, shows the confirm button and sets the waiting flag before the
        /// waiting callback runs, so the callback already sees IsWaitingConfirmation as true.
        /// </summary>
        public void AskForConfirmation()
        {
            HidePriceButton();
            ShowConfirmButton();

            IsWaitingConfirmation = true;

            if (_waitingConfirmationAction != null)
            {
                _waitingConfirmationAction();
            }
        }

        void ShowPriceButton()
        {
            _priceButton.gameObject.SetActive(true);
        }

        void HidePriceButton()
        {
            _priceButton.gameObject.SetActive(false);
        }

        void ShowConfirmButton()
        {
            _confirmButton.gameObject.SetActive(true);
        }

        void HideConfirmButton()
        {
            _confirmButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The flag is cleared and the confirm callback runs before the buttons swap back, so the
        /// callback runs while the confirm button is still visible.
        /// </summary>
        public void ConfirmPurhcase()
        {
            IsWaitingConfirmation = false;

            if (_confirmAction != null)
            {
                _confirmAction();
            }
            HideConfirmButton();
            ShowPriceButton();
        }

        /// <summary>
        /// Unlike confirmation, the buttons are restored before the cancel callback runs, so the
        /// callback sees the widget back in its price state.
        /// </summary>
        void CancelPurchase()
        {
            IsWaitingConfirmation = false;

            HideConfirmButton();
            ShowPriceButton();

            if (_cancelAction != null)
            {
                _cancelAction();
            }
        }

        void RefreshPurchaseConfirmedAction(Action action)
        {
            _confirmAction = action;
        }

        /// <summary>
        /// The widget starts in the price state, with the confirm button hidden.
        /// </summary>
        protected override void InitializeWidget()
        {
            _rectTransform = GetComponent<RectTransform>();

            HideConfirmButton();
        }

        /// <summary>
        /// Resets the text and the confirm callback and returns to the price state, but does not
        /// clear IsWaitingConfirmation.
        /// </summary>
        protected override void CleanWidget()
        {
            _label.key = string.Empty;
            _priceLabel.text = string.Empty;
            _confirmAction = null;

            HideConfirmButton();
            ShowPriceButton();
        }

        public void EnableInteraction()
        {
            _confirmButton.interactable = true;
            _priceButton.interactable = true;
        }

        public void DisableInteraction()
        {
            _confirmButton.interactable = false;
            _priceButton.interactable = false;
        }

        #region IEventHandler Methods

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isPointerInside = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isPointerInside = false;
        }

        #endregion

        #region MonoBehaviour Methods

        void Update()
        {
            ProcessInput();
        }

        #endregion

        /// <summary>
        /// Only a fresh left-button press that comes while a confirmation is pending counts. A
        /// press outside the widget then cancels, while a press inside leaves the buttons to handle
        /// it.
        /// </summary>
        void ProcessInput()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            if (!IsWaitingConfirmation)
            {
                return;
            }

            if (!IsPointerInside)
            {
                CancelPurchase();
            }
        }
    }
}
