/*
 * Base component for timed area effects. It splits Duration into Cycles equal cycles, listens to
 * the sibling TargetTracker for targets entering and leaving, and leaves the effect itself to
 * subclasses through abstract hooks. Awake initializes it once. Play clears the tracker,
 * subscribes to its enter and leave events, calls OnStart and the start callback, then begins
 * cycle 0. Update ticks subclasses each frame and closes a cycle once its elapsed time reaches
 * CycleDuration, then starts the next cycle or calls Stop after the last. ApplyEffect and
 * RemoveEffect keep AffectedTargets in step with the subclass implementations and announce each
 * change on the injected message bus.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;
using Zenject;
using Action = System.Action;

namespace Zaltanix.Zombies.Gameplay.AreaOfEffect
{
    [RequiredComponent(typeof(TargetTracker))]
    public abstract class AreaOfEffect : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Message bus payload naming the area and the target concerned. The subclasses below
        /// differ only in type, so subscribers can filter by event kind.
        /// </summary>
        public class Event : IMessageBusEvent
        {
            public Event(AreaOfEffect source, ITargeteable target)
            {
                Source = source;
                Target = target;
            }

            public AreaOfEffect Source { get; private set; }
            public ITargeteable Target { get; private set; }
        }

        public class TargetEnters : Event
        {
            public TargetEnters(AreaOfEffect source, ITargeteable target) : base(source, target)
            {
            }
        }

        public class TargetLeaves : Event
        {
            public TargetLeaves(AreaOfEffect source, ITargeteable target) : base(source, target)
            {
            }
        }

        public class EffectAppliedEvent : Event
        {
            public EffectAppliedEvent(AreaOfEffect source, ITargeteable target) : base(source, target)
            {
            }
        }

        public class EffectRemovedEvent : Event
        {
            public EffectRemovedEvent(AreaOfEffect source, ITargeteable target) : base(source, target)
            {
            }
        }

        /// <summary>
        /// Stored on the tracker, so the detection radius and the gizmo sphere share one value.
        /// </summary>
        public float Range
        {
            get { return TargetTracker.Range; }
            set { TargetTracker.Range = value; }
        }

        public float Duration { get; set; }
        public int Cycles { get; set; }

        public int CurrentCycle { get; private set; }
        public float CycleElapsedTime { get; private set; }

        public bool IsPlaying { get; private set; }
        /// <summary>
        /// Set by Play as Duration / Cycles; for example, Duration 6 and Cycles 3 give 2 seconds
        /// per cycle.
        /// </summary>
        public float CycleDuration { get; private set; }

        /// <summary>
        /// When true, ApplyEffect re-runs the effect on a target already in AffectedTargets; when
        /// false, repeats are ignored. The list itself never holds a target twice.
        /// </summary>
        public bool stackableEffect;

        protected TargetTracker TargetTracker { get; private set; }

        protected List<ITargeteable> AffectedTargets { get; private set; }
        
        /// <summary>
        /// Found in the parent hierarchy during Initialize; subclasses read it to treat the caster
        /// differently from other targets.
        /// </summary>
        public ITargeteable Owner { protected get; set; }

        [Inject(Id = "player")]
        protected Faction playerFaction;

        [Inject(Id = "rival")]
        protected Faction rivalFaction;

        [Inject]
        protected IMessageBus messageBus;

        private Action OnStartCallback;
        private Action OnFinishCallback;

        public bool IsInitialized { get; private set; }

        public void SetOnStartCallback(Action handler)
        {
            OnStartCallback = handler;
        }

        public void SetOnFinishCallback(Action handler)
        {
            OnFinishCallback = handler;
        }

        /// <summary>
        /// Runs at most once, from Awake or an explicit call. IsInitialized is set first, and any
        /// targets the tracker already holds after its own Initialize are passed to OnTargetEnter.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;

            TargetTracker = GetComponent<TargetTracker>();
            AffectedTargets = new List<ITargeteable>();
            Owner = GetComponentInParent<ITargeteable>();
            TargetTracker.Initialize();

            foreach (var target in TargetTracker)
            {
                OnTargetEnter(target);
            }
        }

        /// <summary>
        /// Ignored until initialized, and ignored while already playing.
        /// </summary>
        public void Play()
        {
            if (!IsInitialized)
            {
                return;
            }
            
            if (IsPlaying)
            {
                return;
            }

            // Clearing before subscribing drops targets left over from an earlier run instead of
            // carrying them into the new one.
            TargetTracker.Clear();
            IsPlaying = true;
            CycleDuration = Duration / Cycles;

            TargetTracker.MessageBus.Subscribe<TargetTracker.TargetEnterTrackingAreaEvent>(OnTargetEntersTrackedAreaEvent);
            TargetTracker.MessageBus.Subscribe<TargetTracker.TargetLeaveTrackingAreaEvent>(OnTargetLeavesTrackedAreaEvent);
            
            OnStart();

            if (OnStartCallback != null)
            {
                OnStartCallback();
            }

            // Called after subscribing, so any enter events the check raises reach the handlers
            // above.
            TargetTracker.ForceCheckTargets();
            StartCycle(0);
        }

        public void Stop()
        {
            if (!IsInitialized)
            {
                return;
            }
            
            if (!IsPlaying)
            {
                return;
            }

            IsPlaying = false;

            // Iterates a copy because RemoveEffect removes entries from AffectedTargets.
            List<ITargeteable> affectedTargets = new List<ITargeteable>(AffectedTargets);
            
            foreach (var affectedTarget in affectedTargets)
            {
                RemoveEffect(affectedTarget);
            }

            AffectedTargets.Clear();

            // A stopped area no longer reacts to tracker events; a later Play subscribes again.
            TargetTracker.MessageBus.UnSubscribe<TargetTracker.TargetEnterTrackingAreaEvent>(OnTargetEntersTrackedAreaEvent);
            TargetTracker.MessageBus.UnSubscribe<TargetTracker.TargetLeaveTrackingAreaEvent>(OnTargetLeavesTrackedAreaEvent);
            
            TargetTracker.Clear();

            OnFinish();

            if (OnFinishCallback != null)
            {
                OnFinishCallback();
            }
        }

        protected abstract void OnTargetEnter(ITargeteable target);
        protected abstract void OnTargetLeave(ITargeteable target);
        protected abstract void OnStart();
        protected abstract void OnFinish();
        protected abstract void OnCycleStart(int cycle);
        protected abstract void OnCycleFinish(int cycle);
        protected abstract void ApplyEffectImplementation(ITargeteable target);
        protected abstract void RemoveEffectImplementation(ITargeteable target);

        protected virtual void Tick(float deltaTime)
        {
        }

        /// <summary>
        /// Dead targets are skipped. A new target is recorded before the effect runs, and a known
        /// one gets the effect again only when stackableEffect is set. Every application that runs
        /// raises EffectAppliedEvent.
        /// </summary>
        protected void ApplyEffect(ITargeteable target)
        {
            if (!target.Health.IsAlive)
            {
                return;
            }

            if (!AffectedTargets.Contains(target))
            {
                AffectedTargets.Add(target);
            }
            else if (!stackableEffect)
            {
                return;
            }

            ApplyEffectImplementation(target);

            messageBus.Notify<EffectAppliedEvent>(new EffectAppliedEvent(this, target));
        }

        /// <summary>
        /// Targets never applied are ignored, so calling this twice for one target does nothing the
        /// second time. Otherwise the implementation undoes the effect once, the target is dropped
        /// and EffectRemovedEvent is raised.
        /// </summary>
        protected void RemoveEffect(ITargeteable target)
        {
            if (!AffectedTargets.Contains(target))
            {
                return;
            }

            RemoveEffectImplementation(target);
            AffectedTargets.Remove(target);

            messageBus.Notify<EffectRemovedEvent>(new EffectRemovedEvent(this, target));
        }

        /// <summary>
        /// Relays the tracker's event to the subclass hook, then re-announces it on this area's own
        /// bus with this area as source.
        /// </summary>
        private void OnTargetEntersTrackedAreaEvent(IMessageBusEvent eventData)
        {
            var targetEntersEvent = eventData as TargetTracker.TargetEnterTrackingAreaEvent;
            OnTargetEnter(targetEntersEvent.Target);
            messageBus.Notify<TargetEnters>(new TargetEnters(this, targetEntersEvent.Target));
        }

        private void OnTargetLeavesTrackedAreaEvent(IMessageBusEvent eventData)
        {
            var targetLeavesEvent = eventData as TargetTracker.TargetLeaveTrackingAreaEvent;
            OnTargetLeave(targetLeavesEvent.Target);
            messageBus.Notify<TargetLeaves>(new TargetLeaves(this, targetLeavesEvent.Target));
        }

        private void StartCycle(int cycle)
        {
            CurrentCycle = cycle;
            CycleElapsedTime = 0;
            OnCycleStart(cycle);
        }

        /// <summary>
        /// With Cycles 3 the cycles run 0, 1 and 2. After cycle 2 finishes, 2 + 1 is not below 3,
        /// so Stop ends the effect.
        /// </summary>
        private void FinishCycle()
        {
            OnCycleFinish(CurrentCycle);

            if (CurrentCycle + 1 < Cycles)
            {
                StartCycle(CurrentCycle + 1);
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Tick runs every playing frame. Elapsed time is compared before it is increased, so a
        /// cycle closes on the first frame after the accumulated time reaches CycleDuration, and
        /// that frame's delta is not carried into the next cycle.
        /// </summary>
        private void Update()
        {
            if (IsPlaying)
            {
                Tick(Time.deltaTime);

                if (CycleElapsedTime >= CycleDuration)
                {
                    FinishCycle();
                }
                else
                {
                    CycleElapsedTime += Time.deltaTime;
                }
            }
        }

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Draws the range only while playing.
        /// </summary>
        protected void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;

            if (IsPlaying)
            {
                Gizmos.DrawWireSphere(transform.position, Range);
            }
        }
    }
}
