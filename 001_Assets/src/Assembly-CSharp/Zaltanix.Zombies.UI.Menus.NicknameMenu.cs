/*
 * Asks the player for a new nickname and submits it to the server, with a loading popup shown
 * while the request is pending. InitializeMenu fetches that popup once through the menu provider,
 * and the accept handler later shows and hides it. Input must be 4 to 12 characters long or the
 * error label appears. A shared _isLoading flag blocks both buttons until the server replies. On
 * success the menu runs the caller's OnSuccess, disconnects chat, issues a follow-up
 * add-to-actives call and closes itself.
 */
using System;
using Zaltanix.Zombies.Calls.BattleService.Calls;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.core.game.chat;
using zaltanix.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    /// <summary>
    /// The popup that should be used when you want to ask the user for its nick.
    /// </summary>
    public class NicknameMenu : PopupMenu
    {
        [Inject] private MenuProvider _menuProvider;

        [Inject] private ChatController _chatController;

        [Inject] private CallFactory _callFactory;
        
        [Header("Parameters")]
        public string loadingPopupMessageKey;

        [Header("References")]
        public InputField inputField;
        public TextMeshProUGUI errorLabel;

        /// <summary>
        /// Set asynchronously by the GetMenu callback in InitializeMenu; the hide and accept
        /// handlers use it.
        /// </summary>
        private LoadingPopup _loadingPopup;

        public Action OnSuccess { get; set; }
        
        /// <summary>
        /// True from submission until either server callback runs, so repeated clicks cannot send a
        /// second request.
        /// </summary>
        private bool _isLoading;

        protected override void ShowMenu() {}

        protected override void HideMenu()
        {
            _loadingPopup.Hide(true);
        }
        
        /// <summary>
        /// The popup is initialized only if needed and kept hidden until a nickname is submitted.
        /// </summary>
        protected override void InitializeMenu()
        {
            _menuProvider.GetMenu<LoadingPopup>("UI_LoadingPopup", delegate(LoadingPopup menu)
            {
                _loadingPopup = menu;
                if (!_loadingPopup.IsInitialized)
                {
                    _loadingPopup.Initialize();    
                }
                _loadingPopup.Hide(true);
                _loadingPopup.SetDescription(
                    LocalizationSystem.Localize( loadingPopupMessageKey , LocalizationSystem.ECategory.UI));
            });

            errorLabel.gameObject.SetActive(false);
        }
        
        protected override void CleanMenu()
        {
            
        }

        /// <summary>
        /// Accepts lengths 4 to 12 inclusive: "abc" (3) fails, "abcd" (4) passes, and a
        /// 13-character nick fails.
        /// </summary>
        private bool IsValid(string nick)
        {
            if (string.IsNullOrEmpty(nick))
            {
                return false;
            }

            if (nick.Length > 12)
            {
                return false;
            }

            if (nick.Length < 4)
            {
                return false;
            }

            return true;
        }

        public void OnAcceptButtonClicked()
        {
            if (_isLoading)
            {
                return;
            }

            string nick = inputField.text;

            // An invalid nick only shows the error label; no request is sent and the loading state
            // is unchanged.
            if (!IsValid(nick))
            {
                errorLabel.gameObject.SetActive(true);
                return;
            }
            
            _loadingPopup.Show(false);
            _isLoading = true;

            CallUpdateNick request = _callFactory.Create<CallUpdateNick>();
            request.nick = inputField.text;
            request.Call(
                delegate(CallBase call)
                {
                    // Both callbacks clear the flag and hide the loading popup first, so the
                    // buttons work again whatever the outcome.
                    _isLoading = false;
                    _loadingPopup.Hide(false);

                    if (OnSuccess != null)
                    {
                        OnSuccess();
                    }
                    
                    // Chat is disconnected after the callers are notified, and add-to-actives is
                    // then called with no callbacks.
                    _chatController.Disconnect();
                    
                    CallAddToActives callAddToActives = InjectionSystem.Zenject.Resolve<CallAddToActives>();
                    callAddToActives.Call(null, null);
                    
                    errorLabel.gameObject.SetActive(false);
                    Hide(false);
                },
                call =>
                {
                    // On failure the menu stays open with the error label visible so the player
                    // can retry.
                    _isLoading = false;
                    _loadingPopup.Hide(false);
                    errorLabel.gameObject.SetActive(true);
                }
            );
        }

        public void OnCancelButtonClicked()
        {
            if (_isLoading)
            {
                return;
            }

            Hide(false);
        }
    }
}
