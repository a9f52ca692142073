/*
 * Projectile that spins its visual while flying. When door destruction is on, obstacle targets
 * take damage equal to their full health capacity; all other targets take the given damage rounded
 * down.
 */
using DG.Tweening;
using UnityEngine;
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay
{
    public class ThrowingWeapon : Bullet
    {
        [SerializeField]
        private Transform _rotationTransform;
        
        [SerializeField]
        private bool _destroyDoors = true;
        
        protected override void Fire(Vector3 origin, Vector3 direction, float speed)
        {
            _rotationTransform.DOComplete();
            // DOComplete finishes any tween still on the transform first. One full turn around
            // world forward then takes 4/speed seconds and repeats forever, so speed 8 gives two
            // turns per second.
            _rotationTransform.DORotate(Vector3.forward * -360f, 4f / speed, RotateMode.WorldAxisAdd)
                .SetLoops(-1);
            base.Fire(origin, direction, speed);
        }

        protected override void ApplyDamage(ITargeteable target, float damage)
        {
            if (target.TargeteableType == ETargeteableType.Obstacle && 
                _destroyDoors)
            {
                target.Health.ApplyDamage(_source, target.Health.HealthPointsCapacity);
            }
            else
            {
                target.Health.ApplyDamage(_source, Mathf.FloorToInt(damage));
            }
        }
    }
}
