/*
 * Behavior tree task that, when it starts, asks the shared owner entity controller to attack the
 * door in its path.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Zaltanix.Zombies.Behaviour.Entities.Actions
{
    [TaskCategory("Character")]
    public class AttackDoorInPathAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        public override void OnStart()
        {
            OwnerEntity.Value.AttackDoorInPath();
        }
    }
}
