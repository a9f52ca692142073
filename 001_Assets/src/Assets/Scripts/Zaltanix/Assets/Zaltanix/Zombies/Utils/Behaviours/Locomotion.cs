/*
 * Drives a character along a list of waypoints on each physics step. FixedUpdate moves and turns
 * the body toward the current waypoint, advances the index once the body is within
 * arrivalDistance, and stops after the last waypoint. MoveThrough, or MoveTo for a single point,
 * stores the path. Only when starting from Idle does it record the start position and a warmup
 * point warmupDistance along the direction to the first waypoint. Speed toward the first waypoint
 * ramps by warmupSpeedCurve, the last waypoint uses cooldownSpeedCurve, and middle waypoints run
 * at movementSpeed; each speed goes to the animator's "Speed" parameter and to
 * CharacterController.Move.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours {
    public class Locomotion : MonoBehaviour {
        [Header("References")]
        public CharacterController character;
        public Animator animator;
        public Rigidbody body;
        
        [Header("Parameters")]
        public float backwardsMovementFactor;
        public float turnSpeed;
        public float arrivalDistance;
        
        [Header("Movement")]
        [Range(0, 10)] public float movementSpeed;
        
        [Header("Movement - Warmup")] 
        [Range(0.1f, 5)] public float warmupDistance;
        public AnimationCurve warmupSpeedCurve;
        
        [Header("Movement - Cooldown")]
        [Range(0.1f, 5)] public float cooldownDistance;
        public AnimationCurve cooldownSpeedCurve;

        private Vector3 _startPoint;
        private Vector3 _fromPoint;
        private Vector3 _warmupPoint;
        private Vector3 _cooldownPoint;
        private Vector3 _targetPoint;
        private Quaternion _previousRotation;
        private float _movementStartTime;
        private bool _isPreRunFinished;
        private EPhase _phase;
        private Vector3[] _path;
        private int _currentIndex;

        public EState State { get; private set; } = EState.Idle;

        private void FixedUpdate() {

            // Runs only while Moving and a waypoint remains; once the index passes the end, the
            // else branch calls Stop and the component returns to Idle.
            if(State == EState.Moving && _currentIndex < _path.Length) {
                MoveTowards(pointIndex: _currentIndex);
                RotateTowards(pointIndex: _currentIndex);
                
                // Arrival is measured from the Rigidbody position, so the index only advances once
                // the body is strictly closer than arrivalDistance to the waypoint.
                if(Vector3.Distance(body.position, _path[_currentIndex]) < arrivalDistance) {
                    _currentIndex++;
                }
            } else if(State == EState.Moving) {
                Stop();
            }
        }

        public void MoveTo(Vector3 point) {
            MoveThrough(new [] { point } );
        }
        
        /// <summary>
        /// Replaces any current path and restarts at index 0. The array is indexed directly, so it
        /// must hold at least one point.
        /// </summary>
        public void MoveThrough(Vector3[] points) {
            _path = points;
            _currentIndex = 0;
            
            Vector3 startPoint = points[0];
            Vector3 endPoint = points[points.Length - 1];
            // Second-to-last point, clamped to index 0. On a one-point path it equals the end
            // point, so the cooldown direction normalizes to zero and the cooldown point sits on
            // the end point.
            Vector3 beforeEnd = points[Mathf.Max(a: 0, b: points.Length - 2)];

            // Warmup state resets only from Idle, so calling MoveThrough while already Moving
            // keeps the current start point, start time and pre-run progress.
            if(State == EState.Idle) {
                _startPoint = body.position;
                _movementStartTime = Time.time;
                // Example: body at (0,0,0), first waypoint at (10,0,0) and warmupDistance 2 give a
                // warmup point at (2,0,0).
                _warmupPoint = _startPoint + (startPoint - _startPoint).normalized * warmupDistance;
                _isPreRunFinished = false;
            }

            _fromPoint = _startPoint;
            // Point cooldownDistance back from the end along the last segment; beforeEnd (0,0,0),
            // end (10,0,0) and cooldownDistance 3 give (7,0,0). It is read only by the gizmo
            // drawing.
            _cooldownPoint = endPoint + (endPoint - beforeEnd).normalized * -1.0f * cooldownDistance;
            _targetPoint = endPoint;
            State = EState.Moving;
        }
        
        /// <summary>
        /// Resets the animator's Speed parameter to 0. The path and index are kept, but FixedUpdate
        /// ignores them while Idle.
        /// </summary>
        public void Stop() {
            State = EState.Idle;
            _phase = EPhase.None;
            animator.SetFloat("Speed", 0);
        }
        
        /// <summary>
        /// alpha is 1 minus the fraction of warmupDistance still left to the warmup point: with
        /// warmupDistance 2 and 0.5 left, alpha is 0.75. The body heads for the waypoint; the
        /// warmup point only shapes the ramp.
        /// </summary>
        protected void MoveWithWarmupTowards(Vector3 position) {
            float distanceLeft = Vector3.Distance(_warmupPoint, body.position);
            float alpha = 1.0f - (distanceLeft / warmupDistance);
            MoveTowards(body.position, position, alpha, warmupSpeedCurve);
            _phase = EPhase.PreRun;

            // Once the body is within arrivalDistance of the warmup point, the pre-run ends until
            // the next move from Idle, and later steps to waypoint 0 use full movementSpeed.
            if(distanceLeft < arrivalDistance) {
                _isPreRunFinished = true;
            }
        }

        /// <summary>
        /// alpha is progress through the last cooldownDistance before the final waypoint: with
        /// cooldownDistance 3 and 1 left, alpha is about 0.67. Farther away than cooldownDistance,
        /// alpha is negative.
        /// </summary>
        protected void MoveWithCooldownTowards(Vector3 position) {
            float distanceLeft = Vector3.Distance(position, body.position);
            float alpha = 1.0f - (distanceLeft / cooldownDistance);
            MoveTowards(body.position, position, alpha, cooldownSpeedCurve);
            _phase = EPhase.PostRun;
        }
        
        protected void MoveTowards(Vector3 position) {
            MoveTowards(body.position, position, movementSpeed);
            _phase = EPhase.Run;
        }
        
        protected void MoveTowards(int pointIndex) {
            bool isBeforeStart = pointIndex == 0 && !_isPreRunFinished;
            // The final waypoint takes the cooldown branch, except on a one-point path while the
            // warmup branch still applies.
            bool isAfterEnd = pointIndex == Mathf.Max(0, _path.Length - 1);

            if(isBeforeStart) {
                MoveWithWarmupTowards(position: _path[pointIndex]);
            } else if(isAfterEnd) {
                MoveWithCooldownTowards(position: _path[pointIndex]);
            } else {
                MoveTowards(position: _path[pointIndex]);
            }
        }
        
        /// <summary>
        /// The curve value multiplies movementSpeed, so a curve value of 0.5 with movementSpeed 4
        /// gives 2 units per second.
        /// </summary>
        private void MoveTowards(Vector3 from, Vector3 to, float alpha, AnimationCurve speed) {
            float normalizedSpeed = speed.Evaluate(alpha) * movementSpeed;
            MoveTowards(from, to, normalizedSpeed);
        }
        
        private void MoveTowards(Vector3 from, Vector3 to, float speed) {
            animator.SetFloat("Speed", speed);
            // The direction is normalized so that speed alone sets the step length, scaled by
            // Time.deltaTime; inside FixedUpdate this is the fixed step.
            character.Move((to - from).normalized * speed * Time.deltaTime);
        }

        protected void RotateTowards(int pointIndex) {
            RotateTowards(_path[pointIndex]);
        }
        
        protected void RotateTowards(Vector3 position) {
            // The vertical offset is dropped so the body only turns about the up axis.
            Vector3 direction = position - body.position;
            direction.y = 0;
            Quaternion desiredRotation = Quaternion.LookRotation(direction, Vector3.up);
            // Slerp covers the fraction turnSpeed * deltaTime of the remaining angle each step, so
            // turning eases out. Slerp clamps t, so a product of 1 or more snaps to the target.
            desiredRotation = Quaternion.Slerp(from: body.rotation, to: desiredRotation, t: turnSpeed * Time.deltaTime);
            body.MoveRotation(desiredRotation);
        }

        /// <summary>
        /// Editor gizmos: black marks the target with a line from the body, green marks the warmup
        /// point, and red marks the cooldown point.
        /// </summary>
        private void OnDrawGizmos() {
            Vector3 target = _targetPoint;
            
            Gizmos.color = Color.black;
            Gizmos.DrawSphere(target, 0.1f);
            Gizmos.DrawLine(body.position, target);

            Gizmos.color = Color.green;
            Gizmos.DrawSphere(_warmupPoint, 0.1f);
            
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(_cooldownPoint, 0.1f);
        }

        public enum EState {
            Idle,
            Moving
        }

        public enum EPhase {
            None,
            PreRun,
            Run,
            PostRun
        }
    }
}
