/*
 * Shows the force update menu when a login error with code ClientVersionRequireUpdate arrives on
 * the global message bus. If that menu is already visible when the task starts, the task is left
 * pending.
 */
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowForceUpdateMenu : zaltanix.taskmanager.Task
    {
        public ForceUpdateMenu forceUpdateMenu;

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
            // While the menu is visible, the task returns without completing, and nothing else in
            // this class completes it.
            if (forceUpdateMenu.uiElement.isVisible)
            {
                return;
            }
            Complete();
        }

        public void OnForceUpdate(IMessageBusEvent busEvent)
        {
            if (((zaltanix.kernel.LoginErrorEvent) busEvent).errorCode == zaltanix.ErrorCodes.ClientVersionRequireUpdate)
            {
                forceUpdateMenu.Show(false);
            }
        }
    }
}
