/*
 * Runs a trap improvement placed in a room. On Show it configures a child damage area and a child
 * stun area from the improvement's stats, resets its animation and subscribes to the message bus.
 * A BattleStartedEvent arms both areas. The first EffectAppliedEvent whose source is this trap's
 * damage area plays the animation and stops both areas, and they stay stopped until the next
 * BattleStartedEvent. _isSubscribed keeps subscribing and unsubscribing paired across repeated
 * Show and Clean calls.
 */
using System;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.States.Events;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms.Improvements {
    public class TrapImprovementView : RoomImprovementView {

        private DamageAreaOfEffect _damageAreaOfEffect;
        private StatusAreaOfEffect _statusAreaOfEffect;

        [SerializeField] private Animation _animation;

        [Inject] private IMessageBus _messageBus;
        [Inject] private AudioSystem _audioSystem;
        private bool _isSubscribed;
        [SerializeField] private GameObject _visibleObject;

        /// <summary>
        /// Models that are not a TrapImprovement return before base.Show, so no area is looked up
        /// or configured and no events are subscribed.
        /// </summary>
        protected override void Show(RoomImprovement model) {
            if(!(model is TrapImprovement)) {
                return;
            }

            base.Show(model);

            attackAsCycle = false;

            // Takes the first component of each type found on this object or its children; the
            // event handlers and Clean all work on these same references.
            _damageAreaOfEffect = GetComponentInChildren<DamageAreaOfEffect>();
            _statusAreaOfEffect = GetComponentInChildren<StatusAreaOfEffect>();

            SetupDamageAreaOfEffect(model, _damageAreaOfEffect);
            SetupStatusAreaOfEffect(model, _statusAreaOfEffect);

            // Stopping and then rewinding puts the trigger animation back on its first frame, so a
            // view reused for another trap does not start mid-animation.
            _animation.Stop();
            _animation.Rewind();

            SubscribeToEvents();
        }


        public override void Clean() {
            // Both areas are stopped before the handlers are removed and before base.Clean runs.
            _damageAreaOfEffect.Stop();
            _statusAreaOfEffect.Stop();

            UnSubscribeToEvents();
            base.Clean();
        }
        
        private void SetupDamageAreaOfEffect(RoomImprovement improvement, DamageAreaOfEffect areaOfEffect) {
            areaOfEffect.Duration = 320;
            // Cycles is Duration times four, rounded, so 320 gives 1280.
            areaOfEffect.Cycles = Mathf.RoundToInt(areaOfEffect.Duration * 4);
            // A flat curve at 1 across the 0 to 1 range keeps the damage rate constant over the
            // whole duration.
            areaOfEffect.DamageSpeed = AnimationCurve.Linear(0f, 1f, 1f, 1f);

            // Min and max both take the Damage stat total cast to int, so every hit deals the same
            // amount; a total of 12.7 becomes 12.
            areaOfEffect.MinDamage = (int) Stats.GetStatTotal(ImprovementStats.EStat.Damage);
            areaOfEffect.MaxDamage = (int) Stats.GetStatTotal(ImprovementStats.EStat.Damage);

            areaOfEffect.Initialize();
        }

        private void SetupStatusAreaOfEffect(RoomImprovement improvement, StatusAreaOfEffect areaOfEffect) {
            // Stuns for a status duration of 1, in a single cycle over the same 320 duration as
            // the damage area.
            areaOfEffect.statusEffectDuration = 1;

            areaOfEffect.Duration = 320;
            areaOfEffect.Cycles = 1;

            areaOfEffect.state = Utils.Behaviours.StatusEffectLogic.EState.Stunned;

            areaOfEffect.Initialize();
        }
        
        private void SubscribeToEvents() {
            // The flag stops a second Show from registering each handler twice on the bus.
            if(_isSubscribed) {
                return;
            }

            _isSubscribed = true;
            
            _messageBus.Subscribe<BattleStartedEvent>(OnBattleStartedEvent);
            _messageBus.Subscribe<AreaOfEffect.EffectAppliedEvent>(OnEnemyAffectedEvent);
            _messageBus.Subscribe<AreaOfEffect.TargetLeaves>(OnEnemyLeavesEvent);
        }

        private void UnSubscribeToEvents() {
            if(!_isSubscribed) {
                return;
            }
            
            _isSubscribed = false;

            _messageBus.UnSubscribe<BattleStartedEvent>(OnBattleStartedEvent);
            _messageBus.UnSubscribe<AreaOfEffect.EffectAppliedEvent>(OnEnemyAffectedEvent);
            _messageBus.UnSubscribe<AreaOfEffect.TargetLeaves>(OnEnemyLeavesEvent);
        }
        
        private void OnBattleStartedEvent(IMessageBusEvent eventData) {
            _damageAreaOfEffect.Play();
            _statusAreaOfEffect.Play();
        }
        
        private void OnEnemyAffectedEvent(IMessageBusEvent eventData) {
            if(!(eventData is AreaOfEffect.EffectAppliedEvent enemyAffectedEvent)) {
                return;
            }
            
            // Every area of effect publishes on the shared bus, so events from other traps, and
            // from this trap's own stun area, are ignored here.
            if(enemyAffectedEvent.Source != _damageAreaOfEffect) {
                return;
            }

            _animation.Play();
            _damageAreaOfEffect.Stop();
            _statusAreaOfEffect.Stop();
        }
        
        private void OnEnemyLeavesEvent(IMessageBusEvent eventData) {
            if(!(eventData is AreaOfEffect.TargetLeaves enemyLeavesEvent)) {
                return;
            }
            
            if(enemyLeavesEvent.Source != _damageAreaOfEffect) {
                return;
            }
        }

        public override void MakeVisible() {
            base.MakeVisible();
            
            // The extra visible object is toggled after the base handling, and MakeInvisible below
            // mirrors this.
            _visibleObject.SetActive(true);
        }

        public override void MakeInvisible() {
            base.MakeInvisible();
            
            _visibleObject.SetActive(false);
        }
    }
}
