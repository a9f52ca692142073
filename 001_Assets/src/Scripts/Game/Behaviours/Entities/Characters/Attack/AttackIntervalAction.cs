/*
 * Behavior tree action that waits out a skill duration. OnStart reads the owner skill's final
 * value at index 1 into the shared SkillDuration and resets the timer. OnUpdate adds each frame's
 * time and stays Running until the timer reaches that duration.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Attack
{
    public class AttackIntervalAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedFloat SkillDuration;
        public float CurrentTime;

        public override void OnStart()
        {
            SkillDuration.Value = OwnerEntity.Value.Skill.GetFinalValue(1);
            CurrentTime = 0f;
            
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            CurrentTime += UnityEngine.Time.deltaTime;
            if (CurrentTime < SkillDuration.Value)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }
    }
}
