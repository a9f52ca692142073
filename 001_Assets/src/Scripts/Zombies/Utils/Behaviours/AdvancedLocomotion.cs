/*
 * Moves a character along waypoints with a CharacterController and turns it through its Rigidbody,
 * ticking in FixedUpdate. MoveTo or MoveThrough stores a path and enters Moving. Each tick then
 * heads for the waypoint at _currentIndex: it uses the warmup curve before the first point, the
 * cooldown curve on the last, and climbSpeed whenever the height gap exceeds climbThreshold. The
 * index advances within arrivalDistance. Attack turns the character in place toward a target,
 * while Stop and OnDeath clear the path and speed. Initialize must run first, since it supplies
 * the CharacterView read once a path is used up.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Models.CharacterSkins;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class AdvancedLocomotion : MonoBehaviour
    {
        [Header("References")]
        public CharacterController character;
        public Animator animator;
        public Rigidbody body;

        private float _characterDefaultRadius;

        [Header("Parameters")]
        public float arrivalDistance;
        public float turnSpeed;

        [Header("Movement")]
        [Range(0, 10)]
        public float movementSpeed;
        [Range(0, 10)]
        public float climbSpeed;
        [Range(0, 1)]
        public float climbThreshold;

        [Header("Movement - Warmup")]
        [Range(0.1f, 5)]
        public float warmupDistance;
        public AnimationCurve warmupSpeedCurve;

        [Header("Movement - Cooldown")]
        [Range(0.1f, 5)]
        public float cooldownDistance;
        public AnimationCurve cooldownSpeedCurve;

        /// <summary>
        /// Where the current run began from Idle; it is the segment start for index 0 and the base
        /// of the warmup point.
        /// </summary>
        private Vector3 _startPoint;
        private Vector3 _fromPoint;
        /// <summary>
        /// Point warmupDistance along the way to the first waypoint; from (0,0,0) toward (10,0,0)
        /// with warmupDistance 2 it is (2,0,0).
        /// </summary>
        private Vector3 _warmupPoint;
        private Vector3 _targetPoint;
        private Quaternion _previousRotation;

        private float _movementStartTime;

        /// <summary>
        /// Set once the character comes within arrivalDistance of the warmup point; after that the
        /// first waypoint is driven by the run or cooldown branch.
        /// </summary>
        private bool _isPreRunFinished;

        private EPhase _phase;
        private Vector3[] _path;
        private int _currentIndex;

        private float _startAltitude;
        private float _targetAltitude;

        private Transform _currentTarget;
        private Health _currentTargetHealth;

        private bool _avoidZAxisRotation;

        public bool IsPatrolling = false;

        private CharacterView _charView;

        public void Initialize(CharacterView charView)
        {
            // The controller is re-enabled because OnDeath disables it, which stops FixedUpdate;
            // the view stored below is read by FixedUpdate once a path is used up.
            _characterDefaultRadius = character.skinWidth;

            // Fallback / Robustness
            character.enabled = true;
            IsPatrolling = false;
            _avoidZAxisRotation = false;
            _charView = charView;
            _currentIndex = 0;
        }

        private void FixedUpdate()
        {
            // In order to simplify, character controller is the reference for all of the things that are related with position
            // Position = FinalPosition(world axis), Distance(to target)
            if (!character.enabled || !gameObject.activeInHierarchy || State == EState.Idle)
                return;

            // In Attack the character only turns toward its target, and stops turning once the
            // target is gone or its Health reports dead; with no Health component the target
            // counts as alive.
            if (State == EState.Attack)
            {
                if(_currentTarget == null || (_currentTargetHealth != null && !_currentTargetHealth.IsAlive))
                    return;
                RotateTowards(_currentTarget.position);
            }
            else if (_currentIndex == -1)
                return;
            else if(State == EState.Moving && _currentIndex < _path.Length)
            {
                MoveTowards(_currentIndex);
                RotateTowards(_currentIndex);

                // Within arrivalDistance the index advances and the next segment starts from the
                // current position and height; reaching the last index also locks out z rotation.
                if (Vector3.Distance(transform.position, _path[_currentIndex]) < arrivalDistance)
                {
                    _currentIndex++;
                    if (_currentIndex == _path.Length -1)
                        _avoidZAxisRotation = true;
                    _startAltitude = transform.position.y;
                    _fromPoint = transform.position;
                    if (_currentIndex < _path.Length)
                        _targetAltitude = _path[_currentIndex].y;
                }
            }
            else if (State == EState.Moving)
            {
                // The path is used up. A non-worker still pre-attacking chases its target with a
                // fresh one-point path each tick, and any other character stops. State is already
                // Moving, so MoveThrough keeps the old warmup data and the point is driven by
                // cooldown once the pre-run has finished.
                if(_charView.Model.Role != CharacterStaticModel.ERole.Worker && _charView.AiController.IsAttacking && _charView.AiController.IsPreAttacking())
                {
                    MoveTo(_charView.AiController.TargeteableEntity.Value.transform.position);
                    RotateTowards(_charView.AiController.TargeteableEntity.Value.transform.position);
                }
                else
                {
                    Stop();
                }
            }
                
                

        }

        public void MoveTo(Vector3 point)
        {
            MoveThrough(new Vector3[] { point });
        }

        public void Teleport(Vector3 point)
        {
            transform.position = point;
        }

        public void MoveThrough(Vector3[] points)
        {
            // An empty path is rejected and the character stopped instead of reading points[0].
            if(points.Length == 0)
            {
                Debug.LogError("Invalid movement array!");
                Stop();
                return;
            }

            _path = points;
            _currentIndex = 0;
            CurrentSpeed = movementSpeed;

            var firstPoint = points[0];
            var lastPoint = points[points.Length - 1];
            var lastSecondPoint = points[Mathf.Max(0, points.Length - 2)];

            // Start movement was not initiated
            if(State == EState.Idle)
            {
                _startPoint = transform.position;
                _startAltitude = _startPoint.y;
                _movementStartTime = Time.time;
                _warmupPoint = _startPoint + (firstPoint - _startPoint).normalized * warmupDistance;
                _isPreRunFinished = false;
            }

            // Either way set the target point
            _fromPoint = _startPoint;
            _targetPoint = lastPoint;
            _targetAltitude = points[0].y;

            // Ensure animation state
            if (State != EState.Moving)
            {
                State = EState.Moving;
                animator.SetTrigger("Move");
            }


            if (_currentTarget != null)
                _avoidZAxisRotation = false;
        }

        public void Stop()
        {
            // Resets to Idle so FixedUpdate skips the character. The path becomes an empty array
            // rather than null, so GetCurrentPathLeft returns an empty list.
            State = EState.Idle;
            _phase = EPhase.None;

            // Set animation
            if (animator.isActiveAndEnabled)
            {
                animator.SetTrigger("Stop");
                animator.SetFloat("Speed", 0);
            }

            if (character.enabled && character.gameObject.activeInHierarchy)
                character.Move(Vector3.zero);

            // Clean up movement data
            _path = new Vector3[0];
            _currentIndex = 0;
            CurrentSpeed = 0;

            _currentTarget = null;
            _currentTargetHealth = null;
            _avoidZAxisRotation = false;
        }

        public void Follow(Transform t)
        {
            _currentTarget = t;
            // GetComponent returns null when there is no Health, and FixedUpdate then treats the
            // target as alive; Follow changes neither state nor path.
            _currentTargetHealth = t.GetComponent<Health>();
            _avoidZAxisRotation = true;
        }

        public void Attack(ITargeteable target)
        {
            State = EState.Attack;
            _phase = EPhase.None;
            // Movement stops at once and speed drops to zero; FixedUpdate then only turns toward
            // the target's AI controller transform.
            animator.SetBool("AttackToggle", true);
            animator.SetFloat("Speed", 0);
            character.Move(Vector3.zero);
            CurrentSpeed = 0;
            _avoidZAxisRotation = true;

            _currentTarget = target.AiController.transform;
            _currentTargetHealth = target.Health;
        }

        public void OnDeath()
        {
            // Unlike Stop, no Stop trigger is sent and the controller is disabled, so FixedUpdate
            // returns early until Initialize enables it again.
            State = EState.Idle;
            _phase = EPhase.None;
            animator.SetFloat("Speed", 0);
            character.Move(Vector3.zero);

            _path = new Vector3[0];
            _currentIndex = 0;
            CurrentSpeed = 0;

            character.enabled = false;

            _currentTarget = null;
            _currentTargetHealth = null;
        }

        protected void MoveWithWarmupTowards(Vector3 position)
        {
            // alpha rises from 0 at the start point toward 1 at the warmup point; with
            // warmupDistance 2 and 1.5 left it is 0.25.
            var distance = Vector3.Distance(_warmupPoint, transform.position);
            var alpha = 1 - distance / warmupDistance;

            var altitude = Mathf.Abs(position.y - transform.position.y);
            if(altitude > climbThreshold)
            {
                MoveTowards(transform.position, position, alpha, climbSpeed, warmupSpeedCurve);
                _phase = EPhase.Climbing;
            }
            else
            {
                MoveTowards(transform.position, position, alpha, CurrentSpeed, warmupSpeedCurve);
                _phase = EPhase.PreRun;
            }

            if (distance < arrivalDistance)
                _isPreRunFinished = true;
        }

        protected void MoveWithCooldownTowards(Vector3 position)
        {
            // alpha rises toward 1 as the target nears: with cooldownDistance 2, 1 unit away gives
            // 0.5 and 5 away gives -1.5, which the curve resolves by its wrap mode.
            var distance = Vector3.Distance(position, transform.position);
            var alpha = 1 - distance / cooldownDistance;

            var altitude = Mathf.Abs(position.y - transform.position.y);
            if (altitude > climbThreshold)
            {
                MoveTowards(transform.position, position, alpha, climbSpeed, cooldownSpeedCurve);
                _phase = EPhase.Climbing;
            }
            else
            {
                MoveTowards(transform.position, position, alpha, CurrentSpeed, cooldownSpeedCurve);
                _phase = EPhase.PostRun;
            }
        }

        protected void MoveTowards(Vector3 position)
        {
            // A height gap above climbThreshold switches to climbSpeed; otherwise CurrentSpeed
            // applies, with no curve in either case.
            var altitude = Mathf.Abs(position.y - transform.position.y);
            if (altitude > climbThreshold)
            {
                MoveTowards(transform.position, position, climbSpeed);
                _phase = EPhase.Climbing;
            }
            else
            {
                MoveTowards(transform.position, position, CurrentSpeed);
                _phase = EPhase.Run;
            }
        }

        protected void MoveTowards(int pointIndex)
        {
            // A one-point path is both first and last: warmup wins until the pre-run finishes,
            // then cooldown takes over.
            var isFirstPoint = pointIndex == 0 && !_isPreRunFinished;
            var isLastPoint = pointIndex == Mathf.Max(0, _path.Length - 1);

            if(isFirstPoint)
            {
                MoveWithWarmupTowards(_path[pointIndex]);
            }
            else if(isLastPoint)
            {
                MoveWithCooldownTowards(_path[pointIndex]);
            }
            else
            {
                MoveTowards(_path[pointIndex]);
            }
        }

        private void MoveTowards(Vector3 from, Vector3 to, float alpha, float speed, AnimationCurve speedCurve)
        {
            // The curve scales the base speed; a curve value of 0.5 at speed 4 moves 2 units per
            // second.
            var finalSpeed = speedCurve.Evaluate(alpha) * speed;

            MoveTowards(from, to, finalSpeed);
        }

        private void MoveTowards(Vector3 from, Vector3 to, float speed)
        {
            var start = (_currentIndex == 0) ? _startPoint : _fromPoint;
            var next = _path[_currentIndex];
            var current = from;
            var distance = Vector3.Distance(start, next);
            var currentDistance = Vector3.Distance(current, next);

            // Direction is normalized, scaled by speed and then by Time.deltaTime, which inside
            // FixedUpdate is the fixed step; the animator's Speed follows the controller's
            // resulting velocity.
            var direction = (to - from).normalized * speed;
            character.Move(direction * Time.deltaTime);

            animator.SetFloat("Speed", character.velocity.magnitude);
        }

        protected void RotateTowards(int pointIndex)
        {
            RotateTowards(_path[pointIndex]);
        }

        protected void RotateTowards(Vector3 position)
        {
            var delta = position - transform.position;
            
            // Height is dropped so only yaw changes; with z also dropped, a delta of (3,0,4)
            // becomes (3,0,0) and the character faces along x.
            delta.y = 0;
            if (_avoidZAxisRotation || IsPatrolling)
                delta.z = 0;

            if (delta == Vector3.zero)
                return;

            var rotation = Quaternion.LookRotation(delta, Vector3.up);
            // Each tick Slerp covers turnSpeed times the step of the remaining angle, e.g. 0.2
            // with turnSpeed 10 and a 0.02 step.
            rotation = Quaternion.Slerp(body.rotation, rotation, turnSpeed * Time.deltaTime);

            body.MoveRotation(rotation);
        }

        public List<Vector3> GetCurrentPathLeft()
        {

            // Returns a new list of the waypoints from the current one to the end; it is empty
            // when there is no path or the path is finished.
            List<Vector3> pathLeft = new List<Vector3>();

            if (_path!= null && _path.Length > 0 && _currentIndex < _path.Length)
            {
                for (int i = _currentIndex; i < _path.Length; i++)
                {
                    pathLeft.Add(_path[i]);
                }
            }

            return pathLeft;

        }

        public void SetCurrentMovementSpeed(float speed)
        {
            // Sets both the base speed used by later MoveThrough calls and the speed of the
            // current run; climbing still uses climbSpeed.
            movementSpeed = speed;
            CurrentSpeed = speed;
        }

        #region Properties

        public EState State { get; private set; }
        public float CurrentSpeed { get; private set; }

        #endregion

        #region Internal Types

        public delegate void OnMovementEnd();

        public enum EState
        {
            Idle,
            Moving,
            Attack
        }

        public enum EPhase
        {
            None,
            PreRun,
            Run,
            PostRun,
            Climbing
        }

        #endregion
    }
}
