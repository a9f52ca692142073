/*
 * Behavior tree action that ends an attack in progress. A callback set through
 * SetOnEndAttackAction runs after the owner's attack is toggled off; OnStart only logs an error
 * when the callback is missing. OnUpdate fails with no target and succeeds without doing anything
 * if the owner is not attacking. Otherwise it toggles the attack off, invokes the callback if
 * present, and succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Attack
{
    public class FinishAttackAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController TargeteableEntity;
        public SharedFloat AttackTimer;
        public SharedBool DebugEnabled;
        
        private System.Action _onEndAttack;

        
        public void SetOnEndAttackAction(System.Action onEndAttack)
        {
            _onEndAttack = onEndAttack;
        }

        public override void OnStart()
        {
            if(_onEndAttack == null)
            {
                Debug.LogError("_onEndAttack action is null! This must be configured with SetOnEndAttackAction");
            }

            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (TargeteableEntity.Value == null)
            {
                return TaskStatus.Failure;
            }
            
            if (OwnerEntity.Value.IsAttacking == false)
            {
                return TaskStatus.Success;
            }

            if (DebugEnabled.Value)
            {
                Debug.Log(OwnerEntity.Value.name + ": finishing attack at " + TargeteableEntity.Value.name + " at AttackTimer " + AttackTimer.Value + ". Calling callback? " + (_onEndAttack != null));
            }

            // Toggling off happens even without a callback; a missing callback only skips the
            // notification.
            OwnerEntity.Value.ToggleAttack(false);

            if (_onEndAttack != null)
            {
                _onEndAttack();
            }

            return TaskStatus.Success;
        }
    }
}
