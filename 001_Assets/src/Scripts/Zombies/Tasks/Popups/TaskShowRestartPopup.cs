/*
 * Shows a modal confirmation popup with either the inactivity message or the server sync message,
 * and completes the task only when its accept button is pressed. If the injection container, the
 * menu provider or the popup cannot be obtained, it skips the popup and runs the accept handler
 * directly, so the task still completes.
 */
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Injection;
using UnityEngine;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowRestartPopup : zaltanix.taskmanager.Task
    {
        [HideInInspector]
        public bool HasBeenDisconnectedByInactivity;

        private const string INACTIVITY_ERROR_KEY = "UI_INACTIVITY_ERROR";
        private const string SYNC_ERROR_KEY = "UI_SERVER_SYNC";

        protected override void DoStart()
        {
            if (InjectionSystem.Zenject == null)
            {
                OnAcceptButtonClick();
                return;
            }
            
            var menuProvider = InjectionSystem.Zenject.Resolve<zaltanix.ui.MenuProvider>();
            if (menuProvider == null)
            {
                OnAcceptButtonClick();
                return;
            }
            
            var confirmationPopup = menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            if (confirmationPopup == null)
            {
                OnAcceptButtonClick();
                return;
            }

            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(OnAcceptButtonClick);
            // TaskShowInactivityPopup sets the flag to select the inactivity text, and otherwise
            // the sync text is used.
            confirmationPopup.SetDescription(Language.Get(HasBeenDisconnectedByInactivity ? INACTIVITY_ERROR_KEY : SYNC_ERROR_KEY, "UI"));
            confirmationPopup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
            // With cancel disabled, accepting is the only way the popup completes the task.
            confirmationPopup.DisableCancelButton();
            confirmationPopup.Show(false);
        }

        private void OnAcceptButtonClick()
        {
            // The flag is reset so the next showing defaults to the sync message.
            HasBeenDisconnectedByInactivity = false;

            Complete();
        }
    }
}
