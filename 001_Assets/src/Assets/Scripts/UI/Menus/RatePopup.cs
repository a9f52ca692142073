/*
 * A yes/no rating prompt: yes opens the address held in the injected GameSettings.URL_GOOGLE_PLAY
 * and then closes exactly as no does, through the inherited close handler. InitializeMenu attaches
 * both button listeners and CleanMenu strips them.
 */
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class RatePopup : PopupMenu
    {
        [UnityEngine.SerializeField]
        private Button _yesButton;
        [UnityEngine.SerializeField]
        private Button _noButton;
        [Inject]
        private zaltanix.corebase.GameSettings _gameSettings;

        protected override void ShowMenu()
        {
            
        }

        protected override void HideMenu()
        {
            
        }

        protected override void InitializeMenu()
        {
            _yesButton.onClick.AddListener(OnAcceptButtonClick);
            _noButton.onClick.AddListener(OnCloseButtonClick);
        }

        protected override void CleanMenu()
        {
            _yesButton.onClick.RemoveAllListeners();
            _noButton.onClick.RemoveAllListeners();
        }


        public void OnAcceptButtonClick()
        {
            // Opening the link does not keep the popup open; it closes right after.
            UnityEngine.Application.OpenURL(_gameSettings.URL_GOOGLE_PLAY);
            OnCloseButtonClick();
        }
    }
}
