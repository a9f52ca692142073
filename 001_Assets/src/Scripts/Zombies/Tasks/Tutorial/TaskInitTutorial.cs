using Zaltanix.Zombies.Controllers.Tutorial;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskInitTutorial : zaltanix.taskmanager.Task
    {
        public TutorialController tutorial;

        protected override void DoStart()
        {
            if (tutorial != null && tutorial.CanBeEnabled())
            {
                tutorial.Enable();
            }
            Complete();
        }

        public void StopTutorial()
        {
            if (tutorial != null)
            {
                tutorial.Disable();
            }
        }
    }
}
