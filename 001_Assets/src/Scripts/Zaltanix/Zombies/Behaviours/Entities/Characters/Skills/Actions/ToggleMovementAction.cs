/*
 * Behavior tree action that turns the owner's looking and movement logic on or off together,
 * following the Toggle flag, and returns Success on every update.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class ToggleMovementAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public bool Toggle;

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            OwnerEntity.Value.CharView.SightLogic.ToggleLooking(Toggle);

            OwnerEntity.Value.CharView.MovementController.ToggleMovementLogic(Toggle);

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
