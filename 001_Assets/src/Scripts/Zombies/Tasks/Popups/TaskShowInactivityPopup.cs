/*
 * Flags the referenced restart popup task so its message uses the inactivity text, then completes
 * at once.
 */
using Zaltanix.Zombies.UI.Menus;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowInactivityPopup : zaltanix.taskmanager.Task
    {
        public TaskShowRestartPopup restartPopup;

        protected override void DoStart()
        {
            restartPopup.HasBeenDisconnectedByInactivity = true;

            Complete();
        }
    }
}
