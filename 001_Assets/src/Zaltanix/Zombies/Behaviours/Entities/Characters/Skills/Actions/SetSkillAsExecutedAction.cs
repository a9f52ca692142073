/*
 * Behavior tree action that reports the skill as executed with the configured Success flag and
 * uses that flag as its result: true gives Success, false gives Failure.
 */
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class SetSkillAsExecutedAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public bool Success;

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            OwnerEntity.Value.SetSkillAsExecuted(Success);

            return Success ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
