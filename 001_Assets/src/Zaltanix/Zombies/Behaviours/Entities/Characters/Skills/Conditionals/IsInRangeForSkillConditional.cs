/*
 * Conditional in the Skills category that succeeds when the owner entity is within range for its
 * skill, and fails otherwise; it is checked again on each update.
 */
using BehaviorDesigner.Runtime.Tasks;
using Conditional = BehaviorDesigner.Runtime.Tasks.Conditional;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Conditionals
{
    [TaskCategory("Skills")]
    public class IsInRangeForSkillConditional : Conditional
    {
        public SharedAIEntityController OwnerEntity;

        public override TaskStatus OnUpdate()
        {
            if (OwnerEntity.Value.IsInRangeForSkill())
                return TaskStatus.Success;
            return TaskStatus.Failure;
        }
    }
}
