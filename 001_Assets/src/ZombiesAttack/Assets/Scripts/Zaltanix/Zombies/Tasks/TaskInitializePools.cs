/*
 * Initialises every assigned ObjectPool and then every PoolByType, and completes in the same call.
 */
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Utils.Data;

namespace Zaltanix.Zombies.Tasks {
    public class TaskInitializePools : Task {

        public ObjectPool[] pools;

        public PoolByType[] typedPools;

        #region Task

        protected override void DoStart() {
			// Sets the inherited dontRunAgain flag before any pool is initialised.
			dontRunAgain = true;

            foreach (ObjectPool pool in pools) {
                pool.Initialize();
            }
            
            foreach (PoolByType poolByType in typedPools) {
                poolByType.Initialize();
            }
            
            Complete();
        }

        #endregion
    }

}
