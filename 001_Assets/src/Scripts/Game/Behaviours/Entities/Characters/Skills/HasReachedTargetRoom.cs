/*
 * Behavior tree task that succeeds once the owner is in skill range, or once it sees an enemy
 * character with no door in its path. Otherwise it stays Running. It attacks the nearest enemy
 * character when one is seen behind a door, or the door itself when no enemy is seen.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    [TaskCategory("Character")]
    public class HasReachedTargetRoom : Action
    {
        public SharedAIEntityController OwnerEntity;

        public override TaskStatus OnUpdate()
        {
            if (OwnerEntity.Value.IsInRangeForSkill())
            {
                return TaskStatus.Success;
            }

            if (OwnerEntity.Value.HasEnemyCharacterOnSight())
            {
                if (!OwnerEntity.Value.HasDoorInPath())
                {
                    return TaskStatus.Success;
                }
                OwnerEntity.Value.AttackNearestEnemyCharacter();
            }
            else if (OwnerEntity.Value.HasDoorInPath())
            {
                OwnerEntity.Value.AttackDoorInPath();
            }
            return TaskStatus.Running;
        }
    }
}
