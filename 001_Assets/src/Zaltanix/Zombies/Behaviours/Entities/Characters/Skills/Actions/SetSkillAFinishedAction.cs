/*
 * Behavior tree action that marks the owner entity's skill as finished on each update, first
 * logging the owner's name when debugging is on, and always returns Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class SetSkillAFinishedAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public BehaviorDesigner.Runtime.SharedBool DebugEnabled;

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (DebugEnabled.Value)
                Debug.Log($"{OwnerEntity.Value.name}: finishing skill!");
            OwnerEntity.Value.SetSkillAsFinished();
            return TaskStatus.Success;
        }
    }
}
