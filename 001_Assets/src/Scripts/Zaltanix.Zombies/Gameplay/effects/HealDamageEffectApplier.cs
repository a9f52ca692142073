/*
 * Effect applier that heals the target by Value, credited to Owner. When fxOnTargetName is set, it
 * also plays that one-shot effect at the target's position and parents it to the target's
 * AiController transform so the effect moves with the target. A null target is skipped, and Remove
 * does nothing.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Effects
{
    public class HealDamageEffectApplier : MonoBehaviour, IEffectApplier
    {
        public float amount;
        public string fxOnTargetName;
        
        [Inject] private OneShotFXSystem _oneShotFxSystem;

        public ITargeteable Owner { get; set; }

        public float Value
        {
            get => amount;
            set => amount = value;
        }

        public void Apply(ITargeteable target)
        {
            if (target == null) return;
            target.Health.ApplyHeal(Owner, Value);
            if (!string.IsNullOrEmpty(fxOnTargetName))
            {
                var fx = _oneShotFxSystem.Play(fxOnTargetName, target.Position);
                fx.transform.SetParent(target.AiController.transform);
            }
        }

        public void Remove(ITargeteable target)
        {
        }
    }
}
