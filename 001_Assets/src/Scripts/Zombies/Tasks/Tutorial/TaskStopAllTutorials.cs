/*
 * Finds every active TaskInitTutorial object in the loaded scenes, calls StopTutorial on each,
 * then completes at once.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskStopAllTutorials : zaltanix.taskmanager.Task
    {
        protected override void DoStart()
        {
            TaskInitTutorial[] tutorials = FindObjectsOfType<TaskInitTutorial>();

            if (tutorials != null)
            {
                foreach (TaskInitTutorial tutorial in tutorials)
                {
                    tutorial.StopTutorial();
                }
            }

            Complete();
        }
    }
}
