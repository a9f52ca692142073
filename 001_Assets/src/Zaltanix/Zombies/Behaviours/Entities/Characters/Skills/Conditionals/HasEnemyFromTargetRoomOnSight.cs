/*
 * Conditional in the Skills category that succeeds only when the owner sees an enemy and no door
 * lies in its path to the skill target. Both checks run on every update, before either result is
 * tested.
 */
using BehaviorDesigner.Runtime.Tasks;
using Conditional = BehaviorDesigner.Runtime.Tasks.Conditional;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Conditionals
{
    [TaskCategory("Skills")]
    public class HasEnemyFromTargetRoomOnSightCondition : Conditional
    {
        public SharedAIEntityController OwnerEntity;

        public override TaskStatus OnUpdate()
        {
            bool hasEnemyOnSight = OwnerEntity.Value.HasEnemyOnSight();
            bool hasDoorInPath = OwnerEntity.Value.HasDoorInPathToSkill();

            if (hasEnemyOnSight && !hasDoorInPath)
                return TaskStatus.Success;
            return TaskStatus.Failure;
        }
    }

}
