/*
 * Behavior tree action that walks a character around a looping list of patrol positions, one leg
 * per run. Each OnStart advances the index with wraparound and asks the squad controller to move
 * the character there. OnUpdate stays Running while the character moves and succeeds once
 * locomotion is idle.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Patrol
{
    public class PatrolAction : Action
    {
        public SharedGameObject TargetGameObject;
        public SharedPath PatrolPath;

        private List<Vector3> _path;
        private int _patrolCurrentIndex;
        private CharacterView _characterView;

        public override void OnStart()
        {
            if (_characterView == null)
            {
                _characterView = TargetGameObject.Value.GetComponent<CharacterView>();
                // The index is set to 0 only on the first run, and MoveToNextPatrolPoint advances
                // it before moving, so the first leg goes to point 1, not point 0.
                _patrolCurrentIndex = 0;
            }
            MoveToNextPatrolPoint();
        }

        private int GetNextPatrolPoint()
        {
            // The modulo wraps the last point back to the first; with 3 points, the visiting order
            // is 1, 2, 0, 1, and so on.
            return (_patrolCurrentIndex + 1) % PatrolPath.Value.Count;
        }

        private void MoveToNextPatrolPoint()
        {
            _patrolCurrentIndex = GetNextPatrolPoint();
            MoveToCurrentPatrolPoint();
        }

        private void MoveToCurrentPatrolPoint()
        {
            _characterView.SquadController.MoveCharacterToRoomPosition(_characterView, PatrolPath.Value[_patrolCurrentIndex]);
        }

        public override TaskStatus OnUpdate()
        {
            if (_characterView.MovementController.IsOnMovement)
            {
                return TaskStatus.Running;
            }
            if (_characterView.MovementController.Locomotion.State == Utils.Behaviours.AdvancedLocomotion.EState.Idle)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
