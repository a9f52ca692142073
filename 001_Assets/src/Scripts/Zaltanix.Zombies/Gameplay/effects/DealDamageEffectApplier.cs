/*
 * Effect applier that damages the target by Value, credited to Owner. A null target is ignored,
 * and Remove does nothing.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.Effects
{
    public class DealDamageEffectApplier : MonoBehaviour, IEffectApplier
    {
        public float amount;

        public ITargeteable Owner { get; set; }

        public float Value
        {
            get => amount;
            set => amount = value;
        }

        public void Apply(ITargeteable target)
        {
            if (target == null) return;
            target.Health.ApplyDamage(Owner, Value);
        }

        public void Remove(ITargeteable target)
        {
        }
    }
}
