/*
 * Behavior tree conditional that succeeds when the referenced entity's CanAttack is true and fails
 * otherwise; it is checked again on every update.
 */
using BehaviorDesigner.Runtime.Tasks;
using Conditional = BehaviorDesigner.Runtime.Tasks.Conditional;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Conditionals
{
    public class CanAttackConditional : Conditional
    {
        public SharedAIEntityController _aiEntityController;

        public override TaskStatus OnUpdate()
        {
            if (_aiEntityController.Value.CanAttack)
                return TaskStatus.Success;
            return TaskStatus.Failure;
        }
    }
}
