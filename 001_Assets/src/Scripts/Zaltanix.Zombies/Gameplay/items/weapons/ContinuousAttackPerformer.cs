/*
 * Attack performer that exposes settings for a timed attack: a damage curve, a cooldown of 1 by
 * default, damage bounds and a duration that are hidden from the Inspector, and an interval count
 * of 6 by default.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class ContinuousAttackPerformer : MonoBehaviour, IAttackPerformer
    {
        public AnimationCurve damageSpeed;
        public float attackCooldown = 1;
        [HideInInspector] public float minDamage;
        [HideInInspector] public float maxDamage;
        [HideInInspector] public float duration;
        public int damageIntervals = 6;

        public void Attack(ITargeteable source, ITargeteable target, int damage)
        {
        }
    }
}
