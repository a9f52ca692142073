/*
 * Behavior tree action that stays Running while the owner entity's isSkillWaitingForProjectile
 * flag is set, and succeeds on the first update that finds the flag clear.
 */
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class WaitForAttackProjectileAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController SkillTargeteableEntity;

        public override TaskStatus OnUpdate()
        {
            while (OwnerEntity.Value.isSkillWaitingForProjectile)
            {
                return TaskStatus.Running;
            }
            return TaskStatus.Success;
        }
    }
}
