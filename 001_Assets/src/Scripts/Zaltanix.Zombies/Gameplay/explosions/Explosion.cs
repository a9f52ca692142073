/*
 * Area effect that, while playing, grows a TargetTracker radius from zero to the range it had at
 * Play over duration seconds. Each target the tracker reports entering is handed to every
 * IEffectApplier component on the object, with Owner set first. With affectSelf, the appliers also
 * apply to the owner on Play and are removed from it on Stop. Stop runs by itself when the time is
 * up. It unsubscribes, restores the full range and stops the particles. Granade sets Range, Owner
 * and the first applier's value before calling Play.
 */
using System.Collections.Generic;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Gameplay.Effects;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Explosions
{
    [RequireComponent(typeof(TargetTracker))]
    public class Explosion : MonoBehaviour, IInitializable
    {
        [Header("Parameters")]
        public AnimationCurve rangeOverTime;
        public float duration;
        public bool affectSelf;
        [SerializeField] private RandomSoundPlayer _sounds;
        [Header("References")]
        public ParticleSystem particlesOnPlay;
        /// <summary>
        /// This value is the tracker's radius, which Update overwrites every frame while playing.
        /// FinalRange holds the configured size during that time.
        /// </summary>
        public float Range
        {
            get => TargetTracker.Range;
            set => TargetTracker.Range = value;
        }

        protected TargetTracker TargetTracker { get; private set; }
        public ITargeteable Owner { get; set; }
        public bool IsPlaying { get; private set; }
        protected float FinalRange { get; private set; }
        protected float TimeElapsed { get; private set; }
        protected IEffectApplier[] EffectAppliers { get; private set; }

        public void Initialize()
        {
            TargetTracker = GetComponent<TargetTracker>();
            // Appliers are cached in GetComponents order, which sets the index GetEffectApplier
            // uses.
            EffectAppliers = GetComponents<IEffectApplier>();
            TargetTracker.Initialize();
            _sounds.Initialize();
        }

        public IEffectApplier GetEffectApplier(int index)
        {
            // The method returns null when Initialize has not cached any appliers or when the
            // index is past the end.
            if (EffectAppliers != null && EffectAppliers.Length > index)
            {
                return EffectAppliers[index];
            }

            return null;
        }

        public void Play()
        {
            if (IsPlaying) return;
            IsPlaying = true;
            // Subscribing before enabling the tracker means targets it reports once enabled reach
            // OnTargetEnterEvent.
            TargetTracker.MessageBus.Subscribe<TargetTracker.TargetEnterTrackingAreaEvent>(OnTargetEnterEvent);
            TargetTracker.enabled = true;
            TargetTracker.Clear();
            // The range at this moment becomes the target size. Update then grows the tracker from
            // 0 up to it.
            FinalRange = Range;
            TimeElapsed = 0f;
            if (affectSelf)
            {
                foreach (var effectApplier in EffectAppliers)
                {
                    effectApplier.Owner = Owner;
                    effectApplier.Apply(Owner);
                }
            }

            if (particlesOnPlay != null)
            {
                particlesOnPlay.Play(true);
            }
            _sounds.Play();
        }

        public void Stop()
        {
            if (!IsPlaying) return;
            IsPlaying = false;
            TargetTracker.MessageBus.UnSubscribe<TargetTracker.TargetEnterTrackingAreaEvent>(OnTargetEnterEvent);
            TargetTracker.enabled = false;
            TargetTracker.Clear();
            // Restoring FinalRange matters when Stop comes early, as from Granade, because the
            // radius would otherwise stay at a partly grown value.
            Range = FinalRange;
            if (affectSelf)
            {
                foreach (var effectApplier in EffectAppliers)
                {
                    effectApplier.Remove(Owner);
                }
            }

            if (particlesOnPlay != null)
            {
                particlesOnPlay.Stop(true);
            }
        }

        private void OnTargetEnterEvent(IMessageBusEvent eventData)
        {
            var e = eventData as TargetTracker.TargetEnterTrackingAreaEvent;

            foreach (var effectApplier in EffectAppliers)
            {
                effectApplier.Owner = Owner;
                // Owner is reassigned before each Apply so damage or heals are credited to the
                // current owner.
                effectApplier.Apply(e.Target);
            }
        }

        private void Update()
        {
            if (!IsPlaying) return;
            // Mathf.Lerp clamps its fraction to 0..1. For example, with duration 0.5 and
            // FinalRange 2, elapsed 0.25 gives range 1, and any elapsed of 0.5 or more gives 2.
            var value = TimeElapsed / duration;
            var range = Mathf.Lerp(0f, FinalRange, value);
            Range = range;
            // Range is set before this check, so the frame that reaches duration applies the full
            // radius and then stops in that same frame.
            if (TimeElapsed >= duration)
            {
                Stop();
            }
            else
            {
                TimeElapsed += Time.deltaTime;
            }
        }

        private void Awake()
        {
            Initialize();
        }
    }
}
