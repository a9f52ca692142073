using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public interface IStatusEffectApplier
    {
        EStatusEffect Status { get; }
        float Value { get; }
        void Apply(ITargeteable target, float value = 0f);
        void Remove(ITargeteable target, float value = 0f);
    }
}
