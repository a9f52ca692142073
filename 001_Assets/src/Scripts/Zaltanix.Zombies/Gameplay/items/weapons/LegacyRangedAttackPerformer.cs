/*
 * Attack performer that only plays a one-shot effect at the projectile pivot and applies no
 * damage. The effect is rotated to face either right or mirrored, depending on which side of the
 * source the pivot lies.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class LegacyRangedAttackPerformer : IAttackPerformer
    {
        [SerializeField] private string _fxName;
        [SerializeField] private Transform _projectilePivot;
        [Inject] private OneShotFXSystem _fxSystem;

        public void Attack(ITargeteable source, ITargeteable target, int damage)
        {
            // With no effect name set, the attack does nothing at all.
            if (string.IsNullOrEmpty(_fxName)) return;
            var fx =_fxSystem.Play(_fxName, _projectilePivot.position);
            var direction = (_projectilePivot.position - source.Position).normalized;
            
            var rot = Quaternion.identity;
            // A positive x keeps the default facing and a negative x flips it 180 degrees about y.
            // An x of exactly 0 leaves the identity rotation.
            if (direction.x > 0) rot = Quaternion.Euler(0, 0, 0);
            else if (direction.x < 0) rot = Quaternion.Euler(0, 180, 0);

            fx.transform.rotation = rot;
        }
    }
}
