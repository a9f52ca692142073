/*
 * Startup task that initializes the pooled-by-type controller, marks itself not to run again, and
 * completes synchronously.
 */
using zaltanix.taskmanager;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace zaltanix.game
{
    public class TaskInitControllers : Task
    {
        [Inject]
        private PooledByTypeController pooledByTypeController;

        protected override void DoStart()
        {
            dontRunAgain = true;
            pooledByTypeController.Initialize();
            Complete();
        }
    }
}
