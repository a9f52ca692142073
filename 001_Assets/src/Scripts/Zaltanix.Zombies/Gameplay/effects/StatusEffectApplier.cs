/*
 * Effect applier that adds its EStatusEffect to the target through ApplyStatus with Duration and
 * Value, and takes it off through RemoveStatus. Explosion calls Remove on its owner when an
 * affectSelf explosion stops.
 */
using Zaltanix.Zombies.Gameplay.StatusEffects;
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.Effects
{
    public class StatusEffectApplier : MonoBehaviour, IEffectApplier
    {
        [SerializeField] private EStatusEffect _status;
        [SerializeField] private float _duration;
        [SerializeField] private float _value;

        public ITargeteable Owner { get; set; }

        public float Value
        {
            get => _value;
            set => _value = value;
        }

        public EStatusEffect Status
        {
            get => _status;
            set => _status = value;
        }

        public float Duration
        {
            get => _duration;
            set => _duration = value;
        }

        public void Apply(ITargeteable target)
        {
            if (target == null) return;
            target.StatusEffect.ApplyStatus(Status, Duration, Value);
        }

        public void Remove(ITargeteable target)
        {
            if (target == null) return;
            // Removal is keyed only by Status, so the duration and value used in Apply play no
            // part here.
            target.StatusEffect.RemoveStatus(Status);
        }
    }
}
