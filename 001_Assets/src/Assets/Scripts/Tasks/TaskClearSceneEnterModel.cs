/*
 * Empties the scene-enter model, if one is bound, and completes at once.
 */
using Zaltanix.Zombies.Model.Scenes;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskClearSceneEnterModel : Task
    {
        [Inject]
        private DiContainer _zenject;

        protected override void DoStart()
        {
            // Without a binding there is nothing to clear, and the task still completes.
            if (_zenject.HasBinding<SceneEnterModel>())
            {
                var sceneEnterModel = _zenject.Resolve<SceneEnterModel>();
                sceneEnterModel.Clear();
            }

            Complete();
        }
    }
}
