/*
 * Base for status effects that are applied and removed in one step. Apply records the target and
 * value, marks the effect applied, runs the subclass effect, and then posts an applied event on
 * the injected message bus. Remove clears the flag, runs the subclass removal with the value it is
 * given, and posts a removed event. Target and Value keep the last applied ones and are not
 * cleared on removal.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Messaging;
using UnityEngine.Events;
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
	public abstract class OneShotStatusEffectApplier : MonoBehaviour, IStatusEffectApplier
	{
		[Inject] protected IMessageBus messageBus;

		public abstract EStatusEffect Status { get; }
		public bool IsApplied { get; private set; }
		public ITargeteable Target { get; private set; }
		public float Value { get; private set; }

		public void Apply(ITargeteable target, float value = 0)
		{
			Target = target;
            Value = value;
            IsApplied = true;
            ApplyEffect(target, value);
			// The event is posted after ApplyEffect, so the effect is already in place when
			// listeners are notified.
			messageBus.Notify(new AppliedStatusEffectEvent(target, this));
		}

		public void Remove(ITargeteable target, float value = 0)
        {
			IsApplied = false;
            RemoveEffect(target, value);
			messageBus.Notify(new RemovedStatusEffectEvent(target, this));
        }

		public abstract bool IsValidTarget(ITargeteable target);

        protected abstract void ApplyEffect(ITargeteable target, float value);

        protected abstract void RemoveEffect(ITargeteable target, float value);
    }
}
