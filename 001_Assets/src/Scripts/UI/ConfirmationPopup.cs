/*
 * Runs a reusable confirmation popup: callers set its text, position, accept and cancel callbacks
 * and, if they want, a resource cost. The cost picks a color block by resource type, tints the
 * accept button and the amount text, and shows the resource panel. Hiding resets the callbacks and
 * resource state, so each showing starts from defaults. Button clicks hide the popup before
 * calling the stored callback. The close button acts as cancel when the cancel button is active
 * and as accept otherwise.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Utils.Data;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;


namespace Zaltanix.Zombies.UI.Menus
{
    public class ConfirmationPopup : PopupMenu
    {
        public delegate void OnClicked();

        [Inject] private IconManager _iconManager = null;

        // References
        [SerializeField] private DoozyUI.UIElement _uiElement = null;
        [SerializeField] private TextMeshProUGUI _descriptionLabel = null;
        [SerializeField] private TextMeshProUGUI _acceptButtonLabel = null;
        [SerializeField] private GameObject _cancelButton = null;
        [SerializeField] private TextMeshProUGUI _cancelButtonLabel = null;
        [SerializeField] private DoozyUI.UIElement _darkBackground = null;

        public GameObject ResourcesInfoObj = null;
        public Image ResourceIcon = null;
        public TextMeshProUGUI ResourceAmount = null;
        public Button AcceptButton = null;

        [Header("PremiumColorBlock")]
        public ColorBlock PremiumColorBlock;
        [Header("MaterialsColorBlock")]
        public ColorBlock MaterialsColorBlock;
        [Header("SuppliesColorBlock")]
        public ColorBlock SuppliesColorBlock;
        [Header("CharCurrencyColorBlock")]
        public ColorBlock CharCurrencyColorBlock;

        private OnClicked _acceptCallback = null;
        private OnClicked _cancelCallback = null;
        /// <summary>
        /// The world position to apply. It is reapplied when the in-animation starts and when the
        /// popup hides.
        /// </summary>
        private Vector3 _newPosition = new Vector3(0f, 0f, 0f);

        private string _resourceType = string.Empty;
        /// <summary>
        /// -1 marks that no resource cost is set. HideMenu restores this value.
        /// </summary>
        private int _resourceAmount = -1;
        private ColorBlock _resourceColorBlock;

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
            _newPosition = position;
        }

        public void SetLocalPosition(Vector3 localPosition)
        {
            transform.localPosition = localPosition;
            // Stores the resulting world position, so later reapplication does not depend on the
            // parent transform.
            _newPosition = transform.position;
        }

        public void SetAcceptCallback(OnClicked acceptCallback)
        {
            _acceptCallback = acceptCallback;
        }

        public void SetCancelCallback(OnClicked cancelCallback)
        {
            _cancelCallback = cancelCallback;
        }

        public void SetDescription(string text)
        {
            _descriptionLabel.text = text;
        }

        public void SetAcceptText(string text)
        {
            _acceptButtonLabel.text = text;
        }

        public void SetCancelText(string text)
        {
            _cancelButtonLabel.text = text;
        }

        /// <summary>
        /// Known types map to their inspector color blocks. Any other type, including an empty
        /// string, gets Unity's default block. The same block tints the accept button and the
        /// amount text's normal color.
        /// </summary>
        public void SetResourcesData(string resourceType, int resourceAmount)
        {
            _resourceType = resourceType;
            _resourceAmount = resourceAmount;

            switch(_resourceType)
            {
                case "gems":
                    _resourceColorBlock = PremiumColorBlock;
                    break;
                case "materials":
                    _resourceColorBlock = MaterialsColorBlock;
                    break;
                case "supplies":
                    _resourceColorBlock = SuppliesColorBlock;
                    break;
                case "characters_currency":
                    _resourceColorBlock = CharCurrencyColorBlock;
                    break;
                default:
                    _resourceColorBlock = ColorBlock.defaultColorBlock;
                    break;
            }

            AcceptButton.colors = _resourceColorBlock;

            ResourceAmount.text = _resourceAmount.ToDotSeparated();
            ResourceAmount.color = _resourceColorBlock.normalColor;
            // The icon is looked up with the raw type string.
            ResourceIcon.sprite = _iconManager.Get(resourceType);

            ResourcesInfoObj.SetActive(true);
        }

        protected override void InitializeMenu()
        {
            // The resource panel starts hidden and only appears after SetResourcesData.
            ResourcesInfoObj.SetActive(false);
        }

        protected override void CleanMenu()
        {
            
        }

        protected override void ShowMenu()
        {
           
        }

        /// <summary>
        /// Clears both callbacks and the resource data, so settings from one use do not carry over
        /// to the next caller.
        /// </summary>
        protected override void HideMenu()
        {
            transform.position = _newPosition;
            _acceptCallback = null;
            _cancelCallback = null;
            _resourceType = string.Empty;
            _resourceAmount = -1;
            _resourceColorBlock = ColorBlock.defaultColorBlock;
            ResourcesInfoObj.SetActive(false);
        }

        public void OnInAnimationStart()
        {
            // Reapplies the stored position at the start of the in-animation and shows the dark
            // background if one is assigned.
            transform.position = _newPosition;
            if(_darkBackground != null)
            {
                _darkBackground.Show(false);
            }
        }

        public void OnOutAnimationStart()
        {
            if (_darkBackground != null)
            {
                _darkBackground.Hide(false);
            }
        }

        public void OnAcceptButtonClick()
        {
            // The callback is copied before Hide because HideMenu sets `_acceptCallback` to null.
            // Without the copy, the caller's action would be lost.
            OnClicked acceptCallback = _acceptCallback;
            Hide(false);
            if (acceptCallback != null)
                acceptCallback.Invoke();
        }

        public void OnCancelButtonClick()
        {
            OnClicked cancelCallback = _cancelCallback;
            Hide(false);
            if (cancelCallback != null)
                cancelCallback.Invoke();
        }

        public override void OnCloseButtonClick()
        {
            // With the cancel button hidden, closing the popup counts as accepting, since accept
            // is then the only choice.
            if (_cancelButton.activeInHierarchy)
                this.OnCancelButtonClick();
            else
                this.OnAcceptButtonClick();
        }

        public void EnableCancelButton()
        {
            _cancelButton.SetActive(true);
        }

        public void DisableCancelButton()
        {
            _cancelButton.SetActive(false);
        }
    }
}
