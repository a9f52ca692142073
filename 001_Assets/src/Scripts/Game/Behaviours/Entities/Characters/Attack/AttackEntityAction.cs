/*
 * Behavior tree action that performs one attack through a callback injected with
 * SetOnAttackAction. OnStart logs an error when no callback is set. If MustWaitForProjectile is
 * on, OnStart also flags the owner as waiting for a projectile. OnUpdate passes the target's
 * ITargeteable component to the callback once and succeeds, or fails when no callback was
 * configured.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Attack
{
    public class AttackEntityAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController TargeteableEntity;
        public SharedFloat AttackTimer;
        public bool MustWaitForProjectile;
        public SharedBool DebugEnabled;
        
        
        /// <summary>
        /// Must be set through SetOnAttackAction before the task runs; while it is null, OnUpdate
        /// returns Failure and no attack happens.
        /// </summary>
        private System.Action<Model.Skills.Actions.ITargeteable> _onAttack;

        
        public void SetOnAttackAction(System.Action<Model.Skills.Actions.ITargeteable> onAttack)
        {
            _onAttack = onAttack;
        }

        public override void OnStart()
        {
            if(_onAttack == null)
            {
                Debug.LogError("_onAttack action is null! This must be configured with SetOnAttackAction");
            }

            if (MustWaitForProjectile)
            {
                OwnerEntity.Value.isSkillWaitingForProjectile = true;
            }
            
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (_onAttack != null)
            {
                if (DebugEnabled.Value)
                {
                    Debug.Log(OwnerEntity.Value.name + ": attacking at " + TargeteableEntity.Value.name + " at AttackTimer " + AttackTimer.Value);
                }
                Model.Skills.Actions.ITargeteable targeteableInterface = TargeteableEntity.Value.GetComponent<Model.Skills.Actions.ITargeteable>();
                _onAttack(targeteableInterface);
                
                // The attack animation trigger fires only for a positive timer value; at zero the
                // callback still runs but no animation is triggered.
                if (AttackTimer.Value > 0f)
                {
                    OwnerEntity.Value.SetAttackAnimTrigger();
                }
                
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
