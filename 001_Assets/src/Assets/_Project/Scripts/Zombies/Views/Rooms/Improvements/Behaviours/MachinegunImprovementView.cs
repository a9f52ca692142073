/*
 * Shows a room improvement only when its model is a MachinegunImprovement, with attackAsCycle
 * switched on first.
 */
using Zaltanix.Zombies.Model.Rooms.Improvements;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
    public class MachinegunImprovementView : RoomImprovementView
    {
        protected override void Show(RoomImprovement model)
        {
            if (!(model is MachinegunImprovement))
            {
                return;
            }
            // Set before base.Show, so it is already true while the shared display runs.
            attackAsCycle = true;
            base.Show(model);
        }
    }
}
