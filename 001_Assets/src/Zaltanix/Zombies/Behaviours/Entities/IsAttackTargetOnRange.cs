/*
 * Conditional that checks whether the target entity is within the owner's shared attack range,
 * measured as the straight-line distance between their transforms with a fixed tolerance.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities
{
    public class IsAttackTargetOnRange : Conditional
    {
        public SharedAIEntityController Owner;
        public SharedAIEntityController Target;

        public SharedFloat RangeOfAttack;

        float allowedError = 0.56f;

        public override TaskStatus OnUpdate()
        {
            AIEntityController owner = Owner.Value;
            AIEntityController target = Target.Value;

            // Owners of any faction other than rival_faction pass at once, before any range is
            // measured.
            if (owner != null && owner.OwnerFaction.Id != "rival_faction") // only useful if owner is rival, point blank for players (developer mode)
            {
                return TaskStatus.Success;
            }

            if (owner == null)
            {
                return TaskStatus.Failure;
            }
            if (target == null)
            {
                return TaskStatus.Failure;
            }

            Transform targetTransform = Target.Value.transform;
            if (targetTransform == null)
            {
                return TaskStatus.Failure;
            }

            float attackRange = RangeOfAttack.Value;
            float distance = Vector3.Distance(owner.transform.position, targetTransform.position);

            // The tolerance is subtracted from the distance: with range 2, a distance of 2.5 gives
            // 1.94 and passes, while a distance of 2.6 gives 2.04 and fails.
            if (distance - allowedError > attackRange)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
