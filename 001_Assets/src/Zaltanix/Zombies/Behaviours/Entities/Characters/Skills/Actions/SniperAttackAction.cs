/*
 * Behavior tree action for a single aimed shot at the shared target entity, timed by the owner's
 * skill trigger. Each update turns on the skill toggle and registers OnSkillTrigger. That callback
 * attacks with the skill's damage multiplier and clears _waitingToShoot. After the shot, updates
 * keep returning Running for a fixed 1.5 seconds, then restore movement, clear the callback and
 * succeed. The owner's death during either wait fails the task.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class SniperAttackAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController SkillTargeteableEntity;

        public BehaviorDesigner.Runtime.SharedBool DebugEnabled;

        public float DamageMultiplier;

        private CharacterView _ownerView;
        private Skill _ownerSkill;

        bool _waitingToShoot;

        /// <summary>
        /// Wait after the shot, built up from Time.deltaTime; at 60 frames per second this is about
        /// 90 updates.
        /// </summary>
        const float _afterSkillTriggerTimer = 1.5f;
        float _currentSkillTriggerTimer;

        public override void OnStart()
        {
            _ownerView = OwnerEntity.Value.CharView;
            _ownerSkill = OwnerEntity.Value.Skill;

            _waitingToShoot = true;

            // Skill value index 1 replaces any DamageMultiplier set in the inspector each time the
            // task starts.
            DamageMultiplier = OwnerEntity.Value.Skill.GetFinalValue(1);

            _currentSkillTriggerTimer = 0;

            base.OnStart();
        }

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            _ownerView.MovementController.OnSkillToggle(true);
            _ownerView.SetOnSkillTrigger(OnSkillTrigger);

            // Returns on its first pass, so this works as an if: the task stays Running until the
            // trigger fires.
            while (_waitingToShoot)
            {
                if (!_ownerView.Health.IsAlive)
                {
                    return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
                }
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
            }

            if (_currentSkillTriggerTimer < _afterSkillTriggerTimer)
            {
                if (!_ownerView.Health.IsAlive)
                {
                    return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
                }

                _currentSkillTriggerTimer += UnityEngine.Time.deltaTime;
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
            }

            _ownerView.MovementController.OnSkillToggle(false);
            _ownerView.CleanOnSkillTrigger();

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }

        private void OnSkillTrigger()
        {
            _ownerView.AiController.PerformAttackLegacy(SkillTargeteableEntity.Value, DamageMultiplier);

            if (DebugEnabled.Value)
                Debug.Log($"Sniper attack to {SkillTargeteableEntity.Value.name}, damage multiplier {DamageMultiplier}");

            _waitingToShoot = false;
        }
    }
}
