/*
 * Replaces RenderSettings.skybox with the serialized material and completes at once.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupSkybox : zaltanix.taskmanager.Task
    {
        [SerializeField]
        private Material _skyboxMaterial;
        
        protected override void DoStart()
        {
            RenderSettings.skybox = _skyboxMaterial;
            Complete();
        }
    }
}
