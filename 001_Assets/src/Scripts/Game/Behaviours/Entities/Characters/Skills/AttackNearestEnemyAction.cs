/*
 * Behavior tree task that, on start, tells the shared owner entity controller to attack its
 * nearest enemy; it defines no update logic of its own.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    [TaskCategory("Character")]
    public class AttackNearestEnemyAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        public override void OnStart()
        {
            OwnerEntity.Value.AttackNearestEnemy();
        }
    }
}
