/*
 * Calls OptimizeRendering on the base camp view and completes immediately.
 */
using zaltanix.taskmanager;
using Zaltanix.Zombies.Controllers.BaseCamps;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskOptimizeBaseCamp : Task {
        #region Fields

        [Inject]
        private BaseCampController _baseCampController;

        #endregion

        #region MonoBehaviour

        protected override void DoStart() {
            _baseCampController.View.OptimizeRendering();
            Complete();
        }

        #endregion
    }
}
