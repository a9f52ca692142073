/*
 * Conditional in the Character category that succeeds when the owner entity reports an enemy on
 * sight, and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using Conditional = BehaviorDesigner.Runtime.Tasks.Conditional;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Conditionals
{
    [TaskCategory("Character")]
    public class HasEnemyOnSightConditional : Conditional
    {
        public SharedAIEntityController OwnerEntity;

        public override TaskStatus OnUpdate()
        {
            if (OwnerEntity.Value.HasEnemyOnSight())
                return TaskStatus.Success;
            return TaskStatus.Failure;
        }
    }
}
