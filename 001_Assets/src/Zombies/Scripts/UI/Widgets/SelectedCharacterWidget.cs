/*
 * Popup panel for a selected character, with use, info and upgrade actions. Callers set a target
 * position and the click callbacks, then call Show, which moves the panel there and remembers the
 * spot. Hide runs the close callback and puts the panel back at that remembered spot. While the
 * component is enabled, a touch that begins outside the widget's rect hides it. Disabling the
 * component clears all three callbacks, so they have to be set again after each re-enable.
 * EnableUpgrade and DisableUpgrade swap which of the info and upgrade buttons is shown.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets {
    public class SelectedCharacterWidget : Widget {
        #region Fields
        [SerializeField]
        private Button _useButton;
        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private RectTransform _widgetRectTransform;
        [SerializeField]
        private Button _infoButton;
        [SerializeField]
        private Button _upgradeButton;
        [SerializeField]
        private Image _upgradeResource;
        [SerializeField]
        private TextMeshProUGUI _upgradeAmount;
        [Inject]
        private UIController _ui;
        [Inject]
        private Utils.Data.IconManager _iconManager;
        #endregion

        #region Private fields
        /// <summary>
        /// Position applied at the last Show; Hide moves the panel back here.
        /// </summary>
        private Vector3 _oldPosition;
        /// <summary>
        /// Set by SetPosition and applied only on the next Show.
        /// </summary>
        private Vector3 _newPosition;
        private OnClicked _useCallback;
        private OnClicked _infoCallback;
        private OnClicked _closeCallback;
        #endregion

        #region MonoBehaviour methods
        /// <summary>
        /// Clears every callback; after this, clicks and Hide run no callback until new ones are
        /// set.
        /// </summary>
        private void OnDisable() {
            this._useCallback = null;
            this._infoCallback = null;
            this._closeCallback = null;
        }
        #endregion

        #region Public methods
        public void SetUseCallback(OnClicked useCallback) {
            this._useCallback = useCallback;
        }

        public void SetInfoCallback(OnClicked inventoryCallback) {
            this._infoCallback = inventoryCallback;
        }

        public void SetCloseCallback(OnClicked closeCallback) {
            this._closeCallback = closeCallback;
        }
        #endregion

        #region Inherited methods
        protected override void InitializeWidget() {
        }

        protected override void CleanWidget() {
        }
        #endregion

        #region Inner methods
        /// <summary>
        /// Invoked by the use button; does nothing when no callback is set.
        /// </summary>
        public void OnUseButtonClick() {
            if (this._useCallback != null) {
                this._useCallback();
            }
        }

        public void OnInfoButtonClick() {
            if (this._infoCallback != null) {
                this._infoCallback();
            }
        }
        #endregion

        #region Input Handling
        private void Update() {
            if (this._ui == null) {
                return;
            }

            // Only the first touch is checked, and only in the frame it begins.
            if (Input.touchCount > 0) {
                var touch = Input.touches[0];
                if (touch.phase == TouchPhase.Began) {
                    // The hit test uses the UI camera so that the touch's screen point is mapped
                    // onto the widget's rect.
                    bool touchedInSkinsList = RectTransformUtility.RectangleContainsScreenPoint(this._widgetRectTransform, touch.position, this._ui.uiCamera);
                    if (!touchedInSkinsList) {
                        // Hide fires the close callback, so a tap outside both dismisses the panel
                        // and notifies the caller.
                        this.Hide();
                    }
                }
            }
        }
        #endregion

        #region Public methods
        public void SetPosition(Vector3 position) {
            _newPosition = position;
        }

        public void Show() {
            GetComponent<DoozyUI.UIElement>().Show(false);

            // Applies the pending position immediately, before the element's show animation runs.
            OnInAnimationStart();
        }

        public void Hide() {
            GetComponent<DoozyUI.UIElement>().Hide(false);
            
            // The close callback runs before the panel moves back to its old position.
            if (_closeCallback != null) {
                _closeCallback();
            }

            OnOutAnimationStart();
        }

        /// <summary>
        /// Copies _newPosition into _oldPosition, so Hide returns the panel to where it was last
        /// shown.
        /// </summary>
        public void OnInAnimationStart() {
            this.transform.position = _newPosition;
            _oldPosition = _newPosition;
        }

        public void OnOutAnimationStart() {
            this.transform.position = this._oldPosition;
        }

        public void DisableUseButton() {
            _useButton.gameObject.SetActive(false);
        }

        public void EnableUseButton() {
            _useButton.gameObject.SetActive(true);
        }

        public void DisableUpgrade() {
            _infoButton.gameObject.SetActive(true);
            _upgradeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the upgrade button in place of the info button, with the icon for resourceId and
        /// the formatted cost.
        /// </summary>
        public void EnableUpgrade(string resourceId, int resourceAmount) {
            _infoButton.gameObject.SetActive(false);
            _upgradeButton.gameObject.SetActive(true);
            
            this._upgradeResource.sprite = _iconManager.Get(resourceId);
            this._upgradeAmount.text = resourceAmount.ToDotSeparated();
        }
        #endregion
        /// <summary>
        /// Parameterless callback type used for the use, info and close actions.
        /// </summary>
        public delegate void OnClicked();
    }
}
