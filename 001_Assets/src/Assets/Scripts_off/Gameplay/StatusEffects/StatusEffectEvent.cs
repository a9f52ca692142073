/*
 * Common base for the applied and removed status-effect messages. It carries the affected target
 * and the applier instance that raised the message, both set once in the constructor.
 */
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public abstract class StatusEffectEvent : IMessageBusEvent
    {
        public ITargeteable Target { get; private set; }
        
        public IStatusEffectApplier Applier { get; private set; }
        
        protected StatusEffectEvent(ITargeteable target, IStatusEffectApplier applier)
        {
            Target = target;
            Applier = applier;
        }
    }
}
