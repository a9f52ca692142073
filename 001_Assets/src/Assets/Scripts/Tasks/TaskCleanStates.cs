/*
 * Disposes the states controller and completes in the same frame.
 */
using Zaltanix.Zombies.Controllers.States;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskCleanStates : Task
    {
        [Inject]
        private StatesController _statesController;

        protected override void DoStart()
        {
            _statesController.Dispose();

            Complete();
        }
    }
}
