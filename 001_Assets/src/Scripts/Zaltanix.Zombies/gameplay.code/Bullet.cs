/*
 * Fires a straight-line projectile driven by Rigidbody velocity. FireToTarget aims at the target's
 * position moved to the origin's height, and FireInDirection fires along a given vector with no
 * target. On trigger contact the bullet damages enemies of the source's faction, or only the
 * chosen target when _onlyAffectTarget is set, and counts each hit. It frees itself once the hit
 * count reaches _piercing. Update also frees it after _maxDuration seconds, or once a tracked
 * target is dead. Freeing stops and hides the visual at once. After _freeDelay it shows the visual
 * again and returns the object to the "bullets" pool, or destroys the object when there is no
 * pool.
 */
using System;
using System.Security.Policy;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Data;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay
{
    [RequireComponent(typeof(BoxCollider))]
    [RequiredComponent(typeof(Rigidbody))]
    public class Bullet : MonoBehaviour, IProjectile, IInitializable
    {
        [Header("Parameters")]
        [SerializeField][Range(1,60)] private float _maxDuration = 10f;
        /// <summary>
        /// This is the number of enemy hits before the bullet frees itself. A value of 1 frees it
        /// on the first hit, and 3 lets it pass through two enemies.
        /// </summary>
        [SerializeField] [Range(1,100)] private int _piercing = 1;
        [SerializeField] private float _speed = 120f;
        /// <summary>
        /// When this is true, a bullet fired with FireInDirection has a null _target. It then hits
        /// nothing, because every real target differs from null, and it lives until _maxDuration.
        /// </summary>
        [SerializeField] private bool _onlyAffectTarget = true;
        [SerializeField] private float _freeDelay = 1f;
        [Header("References")]
        [SerializeField] private GameObject _projectileObject;
        protected Rigidbody _rigidbody;
        protected ITargeteable _source;
        
        private Vector3 _originPoint;
        private ITargeteable _target;
        private Vector3 _direction;
        private float _damage;
        private int _piercingCount;
        private float _timeElapsed;
        private bool _isFired;
        private float _elapsedTime;
        private Vector3 _horizontalPosition;

        [Inject] private FactionsSystem _factionsSystem;
        [Inject(Id = "bullets")] private PoolByType _bulletsController;
        

        public void FireToTarget(ITargeteable source, Vector3 origin, ITargeteable target, float damage)
        {
            // The aim point keeps the target's x and z but uses the origin's y. For example,
            // origin (0,1,0) and target (4,3,2) give aim point (4,1,2) and direction about (0.894,
            // 0, 0.447).
            _horizontalPosition = CalculateHorizontalPosition(origin, target.Position);
            _source = source;
            _originPoint = origin;
            _target = target;
            _direction = (_horizontalPosition - origin).normalized;
            _damage = damage;
            // The hit count resets on every shot because bullets are reused from the pool.
            _piercingCount = 0;
            Fire(_originPoint, _direction,_speed);
        }

        public void FireInDirection(ITargeteable source, Vector3 origin, Vector3 direction, float damage)
        {
            _source = source;
            _originPoint = origin;
            _direction = direction;
            _damage = damage;
            _piercingCount = 0;
            _target = null;
            Fire(_originPoint, _direction, _speed);
        }

        public void FireToPosition(ITargeteable source, Vector3 origin, Vector3 position, float damage)
        {
            throw new NotImplementedException();
        }

        protected virtual void Fire(Vector3 origin, Vector3 direction, float speed)
        {
            _rigidbody.position = origin;
            // Velocity is set once and never updated, so the bullet flies straight at a fixed
            // _speed in units per second.
            _rigidbody.velocity = direction * speed;
            _isFired = true;
            _elapsedTime = 0f;
        }
        
        protected virtual void ApplyDamage(ITargeteable target, float damage)
        {
            // Damage is floored to an int, so 12.9 deals 12.
            target.Health.ApplyDamage(_source, Mathf.FloorToInt(damage));
        }
        
        private Vector3 CalculateHorizontalPosition(Vector3 origin, Vector3 target)
        {
            var horizontalPosition = new Vector3(target.x, origin.y, target.z);
            return horizontalPosition;
        }

        private void Free()
        {
            _isFired = false;
            _elapsedTime = 0f;
            _rigidbody.velocity = Vector3.zero;
            // Clearing _isFired and hiding the visual at once stops further hits and timeouts
            // during the delay.
            _projectileObject.SetActive(false);
            var seq = DOTween.Sequence();
            seq.AppendInterval(_freeDelay);
            seq.AppendCallback(() =>
            {
                // The visual is re-shown before the object is released, so the next shot from the
                // pool starts visible.
                _projectileObject.SetActive(true);
                if (_bulletsController != null)
                {
                    _bulletsController.Free(gameObject);
                    return;
                }
                Destroy(gameObject);
            });
            seq.Play();
        }

        private bool HasToBeFreed()
        {
            return _piercingCount >= _piercing;
        }

        private void OnTargetDamaged(ITargeteable target)
        {
            _piercingCount++;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Contacts before Fire, or after Free, are ignored.
            if (!_isFired) return;
            var target = other.GetComponentInParent<ITargeteable>();
            if (target == null) return;
            // Targets whose faction the system does not report as an enemy of the source are
            // passed over without counting a hit.
            if (_factionsSystem.IsEnemy(_source.Faction, target.Faction) == false) return;
            if (_onlyAffectTarget && target != _target) return;
            ApplyDamage(target, _damage);
            OnTargetDamaged(target);
            if (HasToBeFreed()) Free();
        }
        
        public void Initialize()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }
        
        private void Update()
        {
            if(!_isFired) return;
            // The bullet frees itself on timeout, or when it is locked to a target and that target
            // has died.
            if (_elapsedTime >= _maxDuration ||
                (_onlyAffectTarget && _target != null && _target.Health.IsAlive == false))
            {
                Free();
            }
            else
            {
                _elapsedTime += Time.deltaTime;

            }
        }

        /// <summary>
        /// Debug view while fired: a green cube at the origin, a red line along the aim direction,
        /// a yellow line for the current velocity, and, when there is a target, a cyan cube at the
        /// flattened aim point.
        /// </summary>
        private void OnDrawGizmos()
        {
            if(!_isFired) return;
            Gizmos.color = Color.green;
            Gizmos.DrawCube(_originPoint,Vector3.one * 0.25f);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, transform.position + _direction * 2f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, transform.position + _rigidbody.velocity);
            if (_target != null)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawCube(_horizontalPosition,Vector3.one* 0.25f);
            }
        }
    }
}
