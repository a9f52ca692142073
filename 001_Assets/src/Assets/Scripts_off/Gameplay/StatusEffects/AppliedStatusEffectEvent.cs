/*
 * Message-bus event that TimedStatusEffectApplier.Apply posts after a status effect is put on a
 * target.
 */
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public class AppliedStatusEffectEvent : StatusEffectEvent
    {
        public AppliedStatusEffectEvent(ITargeteable target, IStatusEffectApplier applier)
            : base(target, applier)
        {
        }
    }
}
