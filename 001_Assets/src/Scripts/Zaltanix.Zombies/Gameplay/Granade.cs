/*
 * Throws a grenade along a DOTween jump arc from an origin to a point while spinning it. On
 * landing it hides its visual and plays its Explosion, and after _explosionDuration it stops the
 * explosion and returns itself to the "bullets" pool, or destroys itself if there is no pool.
 * Before the flight starts, the owner, the damage and _damageRange are pushed into the explosion.
 * The damage goes into the explosion's first effect applier. FireToTarget only reads the target's
 * position once and then reuses FireToPosition. Initialize forwards to the explosion's own
 * Initialize.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Gameplay.Explosions;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Data;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay
{
    [RequireComponent(typeof(SphereCollider))]
    [RequiredComponent(typeof(Rigidbody))]
    public class Granade : MonoBehaviour, IProjectile, IInitializable
    {
        [SerializeField] private Explosion _explosion;
        [SerializeField] private Rigidbody _rigidbody;
        [SerializeField] private AnimationCurve _speedAnimation;
        [SerializeField] private float _jumpPower = 0.1f;
        [SerializeField] private float _granadeSpeed = 0.3f;
        [SerializeField] private GameObject _granadeObject;
        [SerializeField] private float _damageRange = 1f;
        [SerializeField] private float _explosionDuration = 0.1f;
        private ITargeteable _source;
        private Vector3 _originPoint;
        private ITargeteable _target;
        private Vector3 _direction;
        private float _damage;

        [Inject] private FactionsSystem _factionsSystem;
        [Inject(Id = "bullets")] private PoolByType _bulletsController;

        public float GranadeSpeed
        {
            get => _granadeSpeed;
            set => _granadeSpeed = value;
        }

        public void FireToPosition(ITargeteable source, Vector3 origin, Vector3 targetPosition, float damage)
        {
            _granadeObject.SetActive(true);
            _source = source;
            _rigidbody.position = origin;
            SetDamage((int)damage);

            // Flight time is the planar distance divided by speed. Vector2.Distance drops z. For
            // example, a 3-unit throw at speed 0.3 takes 10 s.
            var duration = Vector2.Distance(origin, targetPosition) / _granadeSpeed;
            // The int overload of Random.Range excludes its maximum, so the grenade spins by a
            // whole number of degrees from 95 to 179 about its local z axis over the flight.
            _rigidbody.DORotate(Vector3.forward * UnityEngine.Random.Range(95,180), duration, RotateMode.LocalAxisAdd);
            // _jumpPower sets the arc height and _speedAnimation shapes progress along it. Explode
            // runs when the jump completes.
            _rigidbody.DOJump(targetPosition, _jumpPower, 1, duration)
                .SetEase(_speedAnimation).OnComplete(Explode);
        }

        public void FireToTarget(ITargeteable source, Vector3 origin, ITargeteable target, float damage)
        {
            // The position is sampled once, so the grenade lands where the target was at the
            // moment of the throw.
            FireToPosition(source, origin, target.Position, damage);
        }

        public void FireInDirection(ITargeteable source, Vector3 origin, Vector3 direction, float damage)
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            _explosion.Initialize();
        }

        private void FreeAfterExplode()
        {
            _rigidbody.velocity = Vector3.zero;

            var seq = DOTween.Sequence();
            // The explosion is given _explosionDuration seconds before it is stopped and the
            // object is released.
            seq.AppendInterval(_explosionDuration);
            seq.AppendCallback(() =>
            {
                _explosion.Stop();
                if (_bulletsController != null)
                {
                    _bulletsController.Free(gameObject);
                    return;
                }

                Destroy(gameObject);
            });
            seq.Play();
        }

        private void SetDamage(int damage)
        {
            _explosion.Owner = _source;
            // The damage is truncated when cast to int before it is stored, so 12.9 becomes 12. It
            // is written to the IEffectApplier at index 0 of the explosion's components.
            _explosion.GetEffectApplier(0).Value = damage;
            _explosion.Range = _damageRange;
        }

        private void Explode()
        {
            // The visual is hidden first, the delayed release is scheduled, and then the explosion
            // starts.
            _granadeObject.SetActive(false);
            FreeAfterExplode();
            _explosion.Play();
        }
    }
}
