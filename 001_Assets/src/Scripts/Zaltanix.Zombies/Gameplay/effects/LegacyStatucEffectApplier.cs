/*
 * Effect applier that passes its serialized status, duration and value to the target's
 * StatusEffect.Apply. The Status, Duration and Value properties can change these values before
 * Apply runs. A null target is skipped. Remove only checks for null and otherwise does nothing, so
 * this applier never takes off a status it gave.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using static Zaltanix.Zombies.Utils.Behaviours.StatusEffectLogic;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.Effects
{
    public class LegacyStatucEffectApplier : MonoBehaviour, IEffectApplier
    {
        [SerializeField] private StatusEffectLogic.EState _status;
        [SerializeField] private float _duration;
        [SerializeField] private float _value;

        public ITargeteable Owner { get; set; }

        public float Value
        {
            get => _value;
            set => _value = value;
        }

        public StatusEffectLogic.EState Status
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
            target.StatusEffect.Apply(_status, _duration, _value);
        }

        public void Remove(ITargeteable target)
        {
            if (target == null) return;
        }
    }
}
