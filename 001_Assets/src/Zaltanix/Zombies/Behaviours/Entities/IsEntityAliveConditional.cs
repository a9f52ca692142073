/*
 * Conditional that succeeds while the owner entity's targeteable health is above zero. It logs an
 * error and fails if the entity, its targeteable or its health is missing.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using BehaviorDesigner.Runtime.Tasks;
using Conditional = BehaviorDesigner.Runtime.Tasks.Conditional;

namespace Zaltanix.Zombies.Behaviours.Entities
{
    public class IsEntityAliveConditional : Conditional
    {
        public SharedAIEntityController OwnerEntity;

        public override TaskStatus OnUpdate()
        {
            AIEntityController ownerEntity = OwnerEntity.Value;

            if (ownerEntity == null) {
                // base.Owner is the behavior component running this task, so the log names the
                // object that runs the tree.
                UnityEngine.Debug.LogError($"OwnerEntity not set in {base.Owner.name}");
                return TaskStatus.Failure;
            }

            Model.Skills.Actions.ITargeteable ownerTargeteable = ownerEntity.OwnerTargeteable;
            if (ownerTargeteable == null) {
                UnityEngine.Debug.LogError($"OwnerTargetable is not set in {ownerEntity.name}");
                return TaskStatus.Failure;
            }

            Health ownerHealth = ownerTargeteable.Health;
            if (ownerHealth == null) {
                UnityEngine.Debug.LogError($"No health assigned in targetable {ownerEntity.name}");
                return TaskStatus.Failure;
            }

            // Health of zero or below fails; the checks above have already confirmed that each
            // link in this chain was set.
            if (OwnerEntity.Value.OwnerTargeteable.Health.HealthPoints <= 0)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }
    }
}
