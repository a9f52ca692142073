/*
 * Message-bus event that TimedStatusEffectApplier.Remove posts after a status effect has been
 * taken off a target.
 */
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public class RemovedStatusEffectEvent : StatusEffectEvent
    {
        public RemovedStatusEffectEvent(ITargeteable target, IStatusEffectApplier applier)
            : base(target, applier)
        {
        }
    }
}
