/*
 * Behavior tree conditional that succeeds while the target object's movement controller is not in
 * the idle locomotion state and fails when it is idle. OnStart resolves the MovementController
 * from TargetGameObject on the first run and caches it. If the shared variable itself is null, it
 * sends a debug-severity error event through the injected analytics provider and returns early.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Controllers.Characters;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters
{
    public class IsEntityMovingConditional : Conditional
    {
        public SharedGameObject TargetGameObject;

        private MovementController _movementController;
        
        [Inject]
        private Core.Analytics.IAnalyticsProvider _analyticsProvider;

        public override void OnStart()
        {
            if (_movementController == null)
            {
                if (TargetGameObject == null)
                {
                    _analyticsProvider.SendEvent(new Core.Analytics.ErrorEvent("NullException", Core.Analytics.ErrorEvent.ESeverity.DEBUG, "Error in IsEntityMovingConditional OnStart"));
                    return;
                }
                _movementController = TargetGameObject.Value.GetComponent<MovementController>();
			}
	
			base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (_movementController.Locomotion.State == Utils.Behaviours.AdvancedLocomotion.EState.Idle)
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
