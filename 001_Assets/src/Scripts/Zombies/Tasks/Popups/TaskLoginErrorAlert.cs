/*
 * Turns login failures into an analytics event and a native Android alert whose button restarts
 * the game. The subscription is made at injection and removed in OnDestroy, so it is not tied to
 * DoStart, which completes at once. Two error codes are left to other handlers. On
 * ClientVersionRequireUpdate, TaskShowForceUpdateMenu shows its menu. On 6, TaskShowBanMenu shows
 * its menu.
 */
using zaltanix.kernel;
using Zaltanix.Core.Analytics;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowLoginErrorAlert : zaltanix.taskmanager.Task
    {
        [Inject]
        private IMessageBusGlobalSubscriber _messageBus;

        [Inject]
        private RestartManager _restartManager;

        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        [Inject]
        private void OnInject()
        {
            Application.targetFrameRate = 60;
            // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
            Screen.sleepTimeout = -1;
            _messageBus.Subscribe<zaltanix.kernel.LoginErrorEvent>(OnLoginError);
        }

        private void OnDestroy()
        {
            _messageBus.UnSubscribe<zaltanix.kernel.LoginErrorEvent>(OnLoginError);
        }

        protected override void DoStart()
        {
            Complete();
        }

        public void OnLoginError(IMessageBusEvent busEvent)
        {
            zaltanix.kernel.LoginErrorEvent loginErrorEvent = (zaltanix.kernel.LoginErrorEvent) busEvent;

            if (loginErrorEvent.errorCode == zaltanix.ErrorCodes.ClientVersionRequireUpdate || loginErrorEvent.errorCode == 6)
            {
                return;
            }

            // Code 4 is reported with WARNING severity, and every other reported code with ERROR.
            if (loginErrorEvent.errorCode == 4)
            {
                _analyticsProvider.SendEvent(new ErrorEvent("LOGIN_FAIL", ErrorEvent.ESeverity.WARNING, "Failed to login with error " + loginErrorEvent.errorCode));
            }
            else
            {
                _analyticsProvider.SendEvent(new ErrorEvent("LOGIN_FAIL", ErrorEvent.ESeverity.ERROR, "Failed to login with error " + loginErrorEvent.errorCode));
            }
            // The click handler is registered just before the alert opens, and each login error
            // that gets this far registers it again.
            Prime31.EtceteraAndroidManager.alertButtonClickedEvent += OnLoginErrorAlertClick;
            Prime31.EtceteraAndroid.showAlert(Language.Get("UI_LOGIN_ERROR_TITLE", "UI"), Language.Get("UI_LOGIN_ERROR_DESCRIPTION", "UI"), Language.Get("UI_LOGIN_ERROR_BUTTON", "UI"));
        }
        
        public void OnLoginErrorAlertClick(string buttonText)
        {
            // The handler removes itself before restarting, so a later alert has to register it
            // again.
            Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= OnLoginErrorAlertClick;
            _restartManager.Restart();
        }
    }
}
