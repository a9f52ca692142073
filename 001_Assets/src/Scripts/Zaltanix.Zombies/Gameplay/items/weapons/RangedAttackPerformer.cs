/*
 * Fires a pooled projectile from one of several origin pivots, cycling through them in turn, and
 * plays an optional muzzle effect aimed at the target. Each attack takes a projectile by name from
 * the "bullets" pool, initializes it and fires it at the target with the given damage. If there is
 * no object for the name, or the object has no IProjectile component, an error is logged and that
 * shot is skipped. The pivot counter still advances in that case.
 */
using System;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class RangedAttackPerformer : MonoBehaviour, IAttackPerformer
    {
        [SerializeField] private string _bulletName;
        [SerializeField] private string _muzzleFireFx;
        [SerializeField] private Transform[] _bulletOriginPivots;

        [Inject(Id = "bullets")] private PoolByType _bulletsPool;
        [Inject] private OneShotFXSystem _oneShotFxSystem;

        private int _attacksCount;

        public void Attack(ITargeteable source, ITargeteable target, int damage)
        {
            var bulletOriginPivot = SelectPivot();
            var direction = (target.Position - bulletOriginPivot.position).normalized;
            ShowMuzzleFire(bulletOriginPivot.position,direction);
            FireBullet(source, bulletOriginPivot.position, target, damage);
            _attacksCount++;
        }

        private Transform SelectPivot()
        {
            // The counter steps through the pivots round-robin. For example, with 3 pivots,
            // attacks 0, 1, 2 and 3 use pivots 0, 1, 2 and 0.
            var selectedPivot = _attacksCount % _bulletOriginPivots.Length;
            return _bulletOriginPivots[selectedPivot];
        }

        private void ShowMuzzleFire(Vector3 point, Vector3 direction)
        {
            if (string.IsNullOrEmpty(_muzzleFireFx)) return;
            var fx = _oneShotFxSystem.Play(_muzzleFireFx, point);
            // LookRotation turns the effect's forward axis toward the target.
            var fxRotation = Quaternion.LookRotation(direction);
            fx.transform.rotation = fxRotation;
        }

        private void FireBullet(ITargeteable source, Vector3 bulletOrigin, ITargeteable target, int damage)
        {
            var bullet = _bulletsPool.Provide(_bulletName);

            if (bullet == null)
            {
                Debug.LogError("Failed to find a bullet named " + _bulletName + " in the bullets pool.");
                return;
            }

            var projectile = bullet.GetComponent<IProjectile>();
            if (projectile == null)
            {
                Debug.LogError("Object retrieved from the pool with type " + _bulletName +
                               " has no Bullet component attached.");
                return;
            }

            // Initialize is called before firing because Bullet fetches its Rigidbody only in
            // Initialize, and Fire then uses that Rigidbody.
            projectile.Initialize();

            projectile.FireToTarget(source, bulletOrigin, target, damage);
        }
    }
}
