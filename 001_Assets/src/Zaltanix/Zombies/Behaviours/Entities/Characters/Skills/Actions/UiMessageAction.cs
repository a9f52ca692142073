/*
 * Behavior tree action that shows a notification for 3.5 seconds through the UI manager, using the
 * shared UiTitle and UiDescription strings, which ScoutRoomAction can fill.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using DoozyUI;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class UiMessageAction : Action
    {
        public BehaviorDesigner.Runtime.SharedString UiTitle;
        public BehaviorDesigner.Runtime.SharedString UiDescription;

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            UIManager.ShowNotification("Notification-Zombies-Success", 3.5f, false, UiTitle.Value, UiDescription.Value);
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
