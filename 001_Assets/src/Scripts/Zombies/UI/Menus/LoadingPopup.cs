/*
 * Menu shown as a positioned loading popup with a description label and an optional dark backdrop.
 * The chosen position is kept in _newPosition and reapplied both when the in-animation starts and
 * when the popup hides. The static Active flag is true from ShowMenu until HideMenu.
 */
using TMPro;
using UnityEngine;

namespace Zaltanix.Zombies.UI.Menus
{
    public class LoadingPopup : Menu
    {
        [SerializeField] private DoozyUI.UIElement _uiElement;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private DoozyUI.UIElement _darkBackground;
        
        private Vector3 _newPosition;
        
        /// <summary>
        /// Static, so a single flag is shared by every LoadingPopup instance and can be read
        /// without a reference.
        /// </summary>
        public static bool Active = false;
        
        #region Override Methods
        
        public void SetPosition(Vector3 position)
        {
            transform.position = position;
            _newPosition = position;
        }

        public void SetLocalPosition(Vector3 localPosition)
        {
            transform.localPosition = localPosition;
            // Stores the resulting world position so that later restores put the popup back in the
            // same spot.
            _newPosition = transform.position;
        }

        public void SetDescription(string text)
        {
            _descriptionLabel.text = text;
        }
        
        protected override void InitializeMenu()
        {
            
        }

        protected override void CleanMenu()
        {
            
        }

        protected override void ShowMenu()
        {
            Active = true;
        }

        protected override void HideMenu()
        {
            Active = false;
            transform.position = _newPosition;
        }

        #endregion

        public void OnInAnimationStart()
        {
            transform.position = _newPosition;
            
            // The backdrop is optional. With none assigned, only the popup itself is repositioned.
            if (_darkBackground != null)
            {
                _darkBackground.Show(false);
            }
        }
        
        public void OnOutAnimationStart()
        {
            if (_darkBackground != null)
                _darkBackground.Hide(false);
        }
    }
}
