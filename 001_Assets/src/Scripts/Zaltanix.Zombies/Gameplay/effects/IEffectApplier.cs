using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.Effects
{
    public interface IEffectApplier
    {
        ITargeteable Owner { get; set; }
        float Value { get; set; }
        void Apply(ITargeteable target);
        void Remove(ITargeteable target);
    }
}
