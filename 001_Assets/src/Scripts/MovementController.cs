/*
 * Drives a character's movement through an AdvancedLocomotion component on the same object, and
 * refuses move requests when the character is dead or inactive. Initialize must run first, because
 * it caches the view, the locomotion component and the collider height that the other methods
 * read. Moves record their destination in _lastTargetPosition, which Stop clears to Vector3.zero;
 * IsTargetReached and ResumeAfterAttack treat zero as "no destination". Following a target and
 * resuming after an attack go through the injected SquadController, and door lookups raycast along
 * the remaining locomotion path or the stored skill path.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Pathfinder;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Controllers.Squads;
using Zenject;
using UnityEngine;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Controllers.Characters
{
    [RequireComponent(typeof(AdvancedLocomotion))]
    public class MovementController : MonoBehaviour
    {
        [Inject] private SquadController _squadController;
        [Inject] private RoomController _roomController;
        [Inject] private DoorObstaclesController _doorsController;

        private CharacterView _characterView;
        private Vector3 _currentTargetPosition;
        private Vector3 _finalPivotPosition;
        private float _cachedPreRunThreshold;
        private float _cachedPostRunThreshold;
        private int _pathLength;
        private int _traveledNodesCount;
        private Vector3 _lastTargetPosition;
        private INodeType _lastNodeType;
        private Transform cachedTransform;

        /// <summary>
        /// Vertical centre of the core collider, added to both ends of each door ray so the rays
        /// run at mid-body height instead of at the pivot.
        /// </summary>
        private float _colliderMiddleHeight;
        
        /// <summary>
        /// Shared box size for the door markers drawn in OnDrawGizmosSelected.
        /// </summary>
        private static readonly Vector3 _doorGizmoSize = new Vector3(0.25f, 1, 1); 

        public AdvancedLocomotion Locomotion { get; private set; }
        public bool WaitingForSeeker { get; private set; }
        public List<Vector3> PathToSkill { get; private set; }
        public bool IsPatrolling { get; private set; }
        public bool MustPatrol { get; private set; }

        /// <summary>
        /// Also true while waiting for a path, so a character counts as moving between a path
        /// request and its delivery.
        /// </summary>
        public bool IsOnMovement => Locomotion.CurrentSpeed > 0 || WaitingForSeeker;
        /// <summary>
        /// True only when the character is not moving and no destination is remembered; Stop with
        /// cleaning, or never having moved, leaves the destination at zero.
        /// </summary>
        public bool IsTargetReached => !IsOnMovement && _lastTargetPosition == Vector3.zero;
        public bool IsActive { get; private set; }
        public bool IsFollowingTarget { get; private set; }

        /// <summary>
        /// Fetches Locomotion before RefreshMovementSpeed and RandomizeCurrentAnimation, because
        /// both dereference it. The speed is written before Locomotion.Initialize runs.
        /// </summary>
        public void Initialize(CharacterView view)
        {
            _characterView = view;
            _lastNodeType = INodeType.Max;
            cachedTransform = transform;

            Locomotion = gameObject.GetComponent<AdvancedLocomotion>();
            IsPatrolling = false;
            MustPatrol = false;
            IsActive = true;
            IsFollowingTarget = false;

            _colliderMiddleHeight = view.CoreCollider.center.y;

            PathToSkill = null;
            RefreshMovementSpeed();
            Locomotion.Initialize(view);
            
            RandomizeCurrentAnimation();
        }

        /// <summary>
        /// Copies the current total MovementSpeed stat into locomotion; call it again after stats
        /// change, since the value is not tracked.
        /// </summary>
        public void RefreshMovementSpeed()
        {
            Locomotion.movementSpeed = _characterView.Stats.GetStatTotal(Gameplay.Stats.CharacterStats.EStat.MovementSpeed);
        }

        /// <summary>
        /// Passes a random value in [0,1] to SetTimeForCurrentClip; does nothing when no animator
        /// is assigned.
        /// </summary>
        public void RandomizeCurrentAnimation()
        {
            var anim = Locomotion.animator;
            if (anim == null)
                return;

            anim.SetTimeForCurrentClip(Random.value);
        }

        /// <summary>
        /// Reads the locomotion character's centre, not the CoreCollider centre cached in
        /// _colliderMiddleHeight.
        /// </summary>
        public float GetColliderHeight()
        {
            return Locomotion.character.center.y;
        }


        /// <summary>
        /// Sends a multi-point path to locomotion. The path must hold at least one point, because
        /// its last element is read.
        /// </summary>
        public void Move(List<Vector3> path, bool isForSkill = false)
        {
            // Cleared before the checks, so even a rejected move ends the waiting-for-path state.
            WaitingForSeeker = false;

            if (_characterView == null || _characterView.Model == null || _characterView.Model.IsDead ||
                !IsActive)
            {
                Debug.LogWarning(name + ": Trying to move a dead or not active character!");
                return;
            }
            
            // Non-worker characters ignore moves while attacking, unless the attack is still in
            // its pre-attack phase; workers always move.
            if (_characterView.Model.Role != CharacterStaticModel.ERole.Worker && _characterView.AiController != null &&
                _characterView.AiController.IsAttacking && !_characterView.AiController.IsPreAttacking())
                return;

            Locomotion.MoveThrough(path.ToArray());
            // While following a target the old destination is kept, so ResumeAfterAttack returns
            // to where the character was going before the chase.
            if (!IsFollowingTarget)
                _lastTargetPosition = path[path.Count - 1];

            // The first path is kept as the skill path until Stop clears it; only isForSkill
            // overwrites an existing one.
            if (PathToSkill == null || isForSkill)
                PathToSkill = path;
        }


        /// <summary>
        /// Single-point move; it skips the null-view and attack checks of the path overload and
        /// always overwrites the remembered destination.
        /// </summary>
        public void Move(Vector3 position)
        {
            WaitingForSeeker = false;

            if (_characterView.Model.IsDead || !IsActive) return;

            Locomotion.MoveTo(position);
            _lastTargetPosition = position;
        }

        public void SetAsWaitingForPath()
        {
            WaitingForSeeker = true;
        }

        /// <summary>
        /// Stops only on an active-to-inactive change; cleanLastPos false keeps the destination so
        /// ResumeAfterAttack can use it later.
        /// </summary>
        public void ToggleMovementLogic(bool toggle, bool cleanLastPos = true)
        {
            if (IsActive && !toggle)
                Stop(cleanLastPos);

            IsActive = toggle;
        }

        public void ToggleAnimatorSpeed(bool toggle)
        {
            Locomotion.animator.speed = toggle ? 1 : 0;
        }

        /// <summary>
        /// With cleanTargetPosition false, only locomotion halts, and both the destination and the
        /// skill path survive.
        /// </summary>
        public void Stop(bool cleanTargetPosition = true)
        {
            Locomotion.Stop();

            if (cleanTargetPosition)
            {
                _lastTargetPosition = Vector3.zero;
                PathToSkill = null;
            }
        }

        /// <summary>
        /// Setting IsFollowingTarget stops path moves from overwriting the remembered destination
        /// until ResumeAfterAttack clears it.
        /// </summary>
        public void FollowTarget(Transform t)
        {
            if (!IsActive) return;

            IsFollowingTarget = true;
            Locomotion.Follow(t);
            _squadController.MoveCharacterToRoomPosition(_characterView, t.position);
        }

        /// <summary>
        /// Clears the follow flag and asks the squad controller to move back to the remembered
        /// destination, passing whether a skill is in progress; a zero destination only logs a
        /// warning.
        /// </summary>
        public void ResumeAfterAttack()
        {
            if (!IsActive)
            {
                Debug.LogError("Resuming after attack but movement isn't active!");
                return;
            }

            IsFollowingTarget = false;

            if (_lastTargetPosition != Vector3.zero)
            {
                _squadController.MoveCharacterToPosition(_characterView, _lastTargetPosition,
                    _characterView.IsSkillOnProgress);
            }
            else
            {
                Debug.LogWarning("Resuming after attack but _lastTargetPosition is zero! Check if this is intended");
            }
        }

        public void OnAttack(ITargeteable target)
        {
            if (!IsActive) return;

            Locomotion.Attack(target);
        }

        /// <summary>
        /// Restores animator speed to 1 so an animator paused by ToggleAnimatorSpeed(false) runs
        /// again before locomotion handles the death.
        /// </summary>
        public void OnDeath()
        {
            PathToSkill = null;
            ToggleAnimatorSpeed(true);
            Locomotion.OnDeath();
        }

        public void OnSkillToggle(bool toggle)
        {
            Locomotion.animator.SetBool("SkillToggle", toggle);
        }

        /// <summary>
        /// Resets the attack, stun and skill bools on the new animator so it starts out of those
        /// states.
        /// </summary>
        public void SerAnimator(Animator anim)
        {
            Locomotion.animator = anim;
            Locomotion.animator.SetBool("AttackToggle", false);
            Locomotion.animator.SetBool("StunToggle", false);
            Locomotion.animator.SetBool("SkillToggle", false);
        }

        public Animator GetAnimator()
        {
            return Locomotion.animator;
        }

        /// <summary>
        /// Turns by moving 0.15 units toward the point; a point 10 units east gives a move to 0.15
        /// east. If the point is the current position, the normalized direction is zero and the
        /// move targets the current spot.
        /// </summary>
        public void LookAt(Vector3 lookAtPosition)
        {
            if (!IsActive) return;

            var dir = (lookAtPosition - cachedTransform.position).normalized;

            Locomotion.MoveTo(cachedTransform.position + dir * 0.15f);
        }

        /// <summary>
        /// Stop clears the state first; the new position is then stored as the destination, so
        /// IsTargetReached reads false afterwards.
        /// </summary>
        public void Teleport(Vector3 pos, Quaternion localRot)
        {
            Stop();
            cachedTransform.position = pos;
            cachedTransform.localRotation = localRot;
            _lastTargetPosition = pos;
            Locomotion.Teleport(pos);
        }

        /// <summary>
        /// Searches the path locomotion still has left.
        /// </summary>
        public DoorObstacleView GetNextDoorInPath(int nodePathLenght = -1)
        {
            var path = Locomotion.GetCurrentPathLeft();

            return GetNextDoorInPath(path, nodePathLenght);
        }

        /// <summary>
        /// Raycasts segment by segment, from the character to the first point and then from point
        /// to point, on the DoorObstacle layer only, and returns the first hit whose object has a
        /// CoreColliderLogic.
        /// </summary>
        private DoorObstacleView GetNextDoorInPath(List<Vector3> path, int nodePathLenght = -1)
        {
            if (path == null) return null;
            // A limit that is positive and below Count caps the scan: 2 on a 5-point path checks
            // only the first two segments. -1, or any limit of Count or more, scans every point; 0
            // or another negative value scans nothing and returns null.
            if (nodePathLenght != -1 && nodePathLenght < path.Count)
                nodePathLenght = nodePathLenght;
            else nodePathLenght = path.Count;

            var currentPosition = transform.position;

            // Aligns the origin's z with the path so the first ray is not slanted by a z offset
            // between the character and the path.
            if (path.Count > 0)
                currentPosition.z = path[0].z;

            currentPosition.y += _colliderMiddleHeight;

            for (var index = 0; index < nodePathLenght; index++)
            {
                var point = path[index];
                point.y += _colliderMiddleHeight;

                RaycastHit hit;
                if (Physics.Raycast(currentPosition, point - currentPosition, out hit,
                    Vector3.Distance(point, currentPosition), (1 << LayerMask.NameToLayer("DoorObstacle"))))
                {
                    var coreCollider = hit.transform.GetComponent<CoreColliderLogic>();
                    // `continue` skips the origin update, so the next ray is cast from the same
                    // origin to the following point.
                    if (coreCollider == null)
                        continue;

                    return coreCollider.BaseViewObject.GetComponent<DoorObstacleView>();
                }

                currentPosition = point;
            }

            return null;
        }

        /// <summary>
        /// Returns null when no skill path is stored.
        /// </summary>
        public DoorObstacleView GetNextDoorInPathToSkill(int nodePathLenght = -1)
        {
            var path = PathToSkill;

            return GetNextDoorInPath(path, nodePathLenght);
        }

        /// <summary>
        /// MustPatrol is latched: EndPatrol clears only IsPatrolling, and in this class only
        /// Initialize resets MustPatrol.
        /// </summary>
        public void SetAsPatrolling()
        {
            IsPatrolling = true;

            if (!MustPatrol)
                MustPatrol = true;

            Locomotion.IsPatrolling = true;
        }

        public void EndPatrol()
        {
            IsPatrolling = false;
            Locomotion.IsPatrolling = false;
        }

        /// <summary>
        /// Editor view: magenta spheres mark the remaining path, a green cube marks the next door
        /// on it, and a red cube marks the next door on the skill path.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (Locomotion == null)
                return;

            Gizmos.color = Color.magenta;
            foreach (var point in Locomotion.GetCurrentPathLeft())
                Gizmos.DrawSphere(point, 0.25f);

            Gizmos.color = Color.green;
            var door = GetNextDoorInPath(-1);
            if (door != null)
                Gizmos.DrawCube(door.transform.position + Vector3.up * 0.5f, _doorGizmoSize);

            Gizmos.color = Color.red;
            var doorForSkill = GetNextDoorInPathToSkill(-1);
            if (doorForSkill != null)
                Gizmos.DrawCube(doorForSkill.transform.position, _doorGizmoSize);
        }
    }
}
