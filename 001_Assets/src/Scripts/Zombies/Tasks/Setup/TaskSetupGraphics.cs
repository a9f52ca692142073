/*
 * Sets Unity's target frame rate to 60 and completes at once.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskSetupGraphics : zaltanix.taskmanager.Task
    {
        protected override void DoStart()
        {
            Application.targetFrameRate = 60;
            Complete();
        }
    }
}
