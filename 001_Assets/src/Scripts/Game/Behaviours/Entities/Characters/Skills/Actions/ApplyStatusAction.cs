/*
 * Behavior tree action that applies the configured status effect to the skill target. OnStart
 * stores the owner skill's final value at index 0 as the shared StatusDuration. OnUpdate applies
 * Status for that duration to the target's status effect component and succeeds in the same frame.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class ApplyStatusAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController SkillTargeteableEntity;
        
        public SharedFloat StatusDuration;
        public StatusEffectLogic.EState Status;
        
        public override void OnStart()
        {
            StatusDuration.Value = OwnerEntity.Value.Skill.GetFinalValue(0);
            
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            SkillTargeteableEntity.Value.OwnerTargeteable.StatusEffect.Apply(Status, StatusDuration.Value);
            
            return TaskStatus.Success;
        }
    }
}
