/*
 * Calls UnSubscribeLocalAll on the injected UserController and completes at once, with no wait.
 */
using UnityEngine;
using Zenject;
using zaltanix.corebase.user;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskUnsubscribeReactiveProperties : zaltanix.taskmanager.Task
    {
        [Inject]
        private UserController _userController;

        protected override void DoStart()
        {
            _userController.UnSubscribeLocalAll();
            Complete();
        }
    }
}
