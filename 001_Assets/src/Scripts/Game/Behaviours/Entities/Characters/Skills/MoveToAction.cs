/*
 * Behavior tree task that, on its first update, orders the squad controller to move the owner
 * character to the grid cell its skill targets, and succeeds at once without waiting for the move
 * to finish.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    [TaskCategory("Character")]
    public class MoveToAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        public override TaskStatus OnUpdate()
        {
            var gridTargetingX = OwnerEntity.Value.Skill.GridTargetingX;
            var gridTargetingY = OwnerEntity.Value.Skill.GridTargetingY;
            OwnerEntity.Value.CharView.SquadController.MoveCharacterToPositionInGrid(OwnerEntity.Value.CharView, gridTargetingX, gridTargetingY);
            return TaskStatus.Success;
        }
    }
}
