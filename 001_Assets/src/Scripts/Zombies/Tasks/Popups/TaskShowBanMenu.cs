/*
 * Shows the ban menu when a login error with code 6 arrives on the global message bus. If that
 * menu is already visible when the task starts, the task is left pending.
 */
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowBanMenu : zaltanix.taskmanager.Task
    {
        public BanMenu banMenu;

        [Inject]
        private IMessageBusGlobalSubscriber _messageBus;

        [Inject]
        private void OnInject()
        {
            _messageBus.Subscribe<zaltanix.kernel.LoginErrorEvent>(OnForceUpdate);
        }

        private void OnDestroy()
        {
            _messageBus.UnSubscribe<zaltanix.kernel.LoginErrorEvent>(OnForceUpdate);
        }

        protected override void DoStart()
        {
            // Returning without Complete leaves the task pending, and no other line in this class
            // completes it.
            if (banMenu.uiElement.isVisible)
            {
                return;
            }
            Complete();
        }

        public void OnForceUpdate(IMessageBusEvent busEvent)
        {
            if (((zaltanix.kernel.LoginErrorEvent) busEvent).errorCode == 6)
            {
                banMenu.Show(false);
            }
        }
    }
}
