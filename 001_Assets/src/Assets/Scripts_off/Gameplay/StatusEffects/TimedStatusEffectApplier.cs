/*
 * Base MonoBehaviour for status effects that last a fixed time. Apply checks the target through
 * the subclass's IsValidTarget, stores the target and value, starts RemainingTime from Duration,
 * calls ApplyEffect and posts an applied event on the injected bus. Update counts RemainingTime
 * down each frame and, at zero, calls Remove with the stored target and value. Remove runs
 * RemoveEffect and posts a removed event. Duration must be set before Apply because it is copied
 * at that moment.
 */
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public abstract class TimedStatusEffectApplier : MonoBehaviour, IStatusEffectApplier
    {        
        public abstract EStatusEffect Status { get; }
        
        [Inject]
        protected IMessageBus messageBus;
        
        public float Duration { get; set; }
        public bool IsApplied { get; private set; }
        public ITargeteable Target { get; private set; }
        public float Value { get; private set; }
        public float RemainingTime { get; private set; }

        public void Apply(ITargeteable target, float value = 0f)
        {
            if (!IsValidTarget(target))
            {
                return;
            }

            Target = target;
            Value = value;
            IsApplied = true;
            RemainingTime = Duration;
            ApplyEffect(target, value);
            messageBus.Notify<AppliedStatusEffectEvent>(new AppliedStatusEffectEvent(target, this));
        }

        /// <summary>
        /// Remove does not check IsApplied, so calling it twice runs RemoveEffect twice.
        /// </summary>
        public void Remove(ITargeteable target, float value = 0f)
        {
            IsApplied = false;
            // A value of -1 stops the countdown. Update already skips while IsApplied is false.
            RemainingTime = -1f;

            RemoveEffect(target, value);
            messageBus.Notify<RemovedStatusEffectEvent>(new RemovedStatusEffectEvent(target, this));
        }

        public abstract bool IsValidTarget(ITargeteable target);

        private void Update()
        {
            if (!IsApplied)
            {
                return;
            }
            
            // Not necessary, however useful for status effect remaining time visualizers
            // If we chose to implement such things 
            if (RemainingTime < 0f)
            {
                return;
            }
            
            RemainingTime -= Time.deltaTime;
            // With Duration 0, the first Update takes RemainingTime below zero and removes the
            // effect. With Duration 2 at 60 fps, removal happens after about 120 frames.
            if (RemainingTime <= 0f)
            {
                Remove(Target, Value);
            }
        }

        protected abstract void ApplyEffect(ITargeteable target, float value);

        protected abstract void RemoveEffect(ITargeteable target, float value);
    }
}
