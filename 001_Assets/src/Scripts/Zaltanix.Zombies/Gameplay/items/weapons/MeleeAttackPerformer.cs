/*
 * Attack performer that applies the damage straight to the target's health, credited to the
 * source, with no projectile or effect.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class MeleeAttackPerformer : MonoBehaviour, IAttackPerformer
    {
        public void Attack(ITargeteable source, ITargeteable target, int damage)
        {
            target.Health.ApplyDamage(source, damage);
        }
    }
}
