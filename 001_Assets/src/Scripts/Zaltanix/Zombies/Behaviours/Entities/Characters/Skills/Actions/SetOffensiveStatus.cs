/*
 * Behavior tree action that puts an offensive status on the owner entity when it starts. It takes
 * the status duration from skill value 0 and the skill duration from value 1, and writes both into
 * shared variables for the rest of the tree.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class SetOffensiveStatusAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        public BehaviorDesigner.Runtime.SharedFloat StatusDuration;
        public BehaviorDesigner.Runtime.SharedFloat SkillDuration;
        public StatusEffectLogic.EState Status;
        // if one shot, don't set a timer to reset the status
        public bool IsOneShot;

        public BehaviorDesigner.Runtime.SharedBool DebugEnabled;

        public override void OnStart()
        {
            StatusDuration.Value = OwnerEntity.Value.Skill.GetFinalValue(0);
            // One-shot skills pass -1 as the skill duration instead of reading value 1.
            SkillDuration.Value = IsOneShot ? -1 : OwnerEntity.Value.Skill.GetFinalValue(1);

            OwnerEntity.Value.SetOffensiveStatus(Status, SkillDuration.Value, StatusDuration.Value);

            if (DebugEnabled.Value)
                Debug.Log($"{OwnerEntity.Value.name}: Enabling offensive status {Status} for {SkillDuration.Value} seconds. Status duration: {StatusDuration.Value}");

            base.OnStart();
        }
    }
}
