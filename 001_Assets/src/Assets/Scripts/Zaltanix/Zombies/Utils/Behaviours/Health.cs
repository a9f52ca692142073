/*
 * Keeps no health of its own: it reads and writes HealthPoints on an entity attached through
 * BindTo. ApplyDamage and ApplyHeal pass amounts through the tutorial rule and the owner's status
 * effects. Damage floors health at 0 and healing caps it at capacity. Each call plays the matching
 * sound and particle players and publishes events to both the injected message bus and a
 * per-component local bus. Initialize must run first: it finds the owning ITargeteable in the
 * parents, creates the local bus, and injects and initializes the ten effect players. BindTo
 * creates or refreshes the battle info view through BattleEntityInfoController.
 */
using System;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Gameplay.Items;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using static Zaltanix.Zombies.Model.Combat.Damage;
using Zaltanix.Zombies.Model.Entities;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Utils.Extensions.Messaging;
using Zaltanix.Zombies.Views.Combat;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class Health : MonoBehaviour, IOwnable, IDamageable, IHealable, Zenject.IInitializable
    {
        #region Serialized

        [Header("Hit")]
        [Header("Sounds")] [SerializeField] private RandomSoundPlayer _hitByMeeleeSounds = default;
        [SerializeField] private RandomSoundPlayer _hitByRangeSounds = default;
        [Header("Particles")] [SerializeField] private RandomParticlesPlayer _hitByMeleeParticles = default;
        [SerializeField] private RandomParticlesPlayer _hitByRangeParticles = default;

        [Header("Heal")]
        [Header("Sounds")] [SerializeField] private RandomSoundPlayer _healedSounds = default;
        [Header("Particles")] [SerializeField] private RandomParticlesPlayer _healedParticles = default;

        [Header("Die")]
        [Header("Sounds")] [SerializeField] private RandomSoundPlayer _dieByMeleeSounds = default;
        [SerializeField] private RandomSoundPlayer _dieByRangeSounds = default;
        [Header("Particles")] [SerializeField] private RandomParticlesPlayer _dieByMeleeParticles = default;
        [SerializeField] private RandomParticlesPlayer _dieByRangeParticles = default;

        #endregion

        /// <summary>
        /// Holds the health state; while it is null, HealthPoints and capacity read as 0 and
        /// IsAlive is false.
        /// </summary>
        private IEntity _entity = default;
        private StatusEffectLogic _statusEffectLogic = default;
        private IDisposable _healthSubscription = default;
        /// <summary>
        /// Created on the first ShowHealthBar and reused afterwards, with its level, maximum health
        /// and target rewritten each time.
        /// </summary>
        private BattleEntityInfo _battleEntityInfo = default;
        private BattleEntityInfoView _battleEntityInfoView = default;
        private bool _isInitialized = false;
        
        public bool IsBinded { get; private set; } = false;
        public ITargeteable Owner { get; private set; } = default;

        public float HealthPoints => _entity != null ? _entity.HealthPoints : 0;
        public float HealthPointsCapacity => _entity != null ? _entity.HealthPointsCapacity : 0;
        public bool IsAlive => HealthPoints > 0;
        /// <summary>
        /// Local bus created in Initialize for listeners of this component only; the injected
        /// _messageBus receives the same damage, heal and death events.
        /// </summary>
        public IMessageBus MessageBus { get; private set; } = default;

        [Inject] private TutorialSystem _tutorialSystem = default;
        [Inject] private FactionsSystem _factionsSystem = default;
        [Inject(Id = "player")] private Faction _playerFaction = default;
        [Inject(Id = "rival")] private Faction _rivalFaction = default;
        [Inject] private BattleEntityInfoController _battleEntityInfoController = default;
        [Inject] private DiContainer _diContainer = default;
        [Inject] private IAnalyticsProvider _analyticsProvider = default;
        [Inject] private IMessageBus _messageBus = default;
        [Inject] private Frameworks.Assertion.Systems.IAssertionSystem _assertionSystem = default;

        public void Initialize()
        {
            // Repeated calls do nothing, so the effect players are injected and initialized only
            // once.
            if (_isInitialized)
                return;

            _isInitialized = true;
            Owner = GetComponentInParent<ITargeteable>();
            // Requires an ITargeteable on this object or a parent, because StatusEffect is read
            // from it directly.
            _statusEffectLogic = Owner.StatusEffect;

            MessageBus = new MessageBus();

            // All ten players are injected through the container before any of their Initialize
            // calls run.
            _diContainer.Inject(_hitByMeeleeSounds);
            _diContainer.Inject(_hitByMeleeParticles);
            _diContainer.Inject(_hitByRangeSounds);
            _diContainer.Inject(_hitByRangeParticles);
            _diContainer.Inject(_healedSounds);
            _diContainer.Inject(_healedParticles);
            _diContainer.Inject(_dieByMeleeSounds);
            _diContainer.Inject(_dieByMeleeParticles);
            _diContainer.Inject(_dieByRangeSounds);
            _diContainer.Inject(_dieByRangeParticles);

            _hitByMeeleeSounds.Initialize();
            _hitByMeleeParticles.Initialize();
            _hitByRangeSounds.Initialize();
            _hitByRangeParticles.Initialize();
            _healedSounds.Initialize();
            _healedParticles.Initialize();
            _dieByMeleeSounds.Initialize();
            _dieByMeleeParticles.Initialize();
            _dieByRangeSounds.Initialize();
            _dieByRangeParticles.Initialize();

            // A missing status effect is only logged; ModifyDamage and ModifyHeal then return
            // amounts unchanged.
            if (_statusEffectLogic == null)
                Debug.LogError("Missing Status Effect component in " + Owner);
        }

        public float ApplyDamage(ITargeteable source, float damage)
        {
            // Dead or unbound targets take no damage and return 0 before any source check.
            if (!IsAlive)
                return 0.0f;

            // Each IsEqual(null, ...) check that holds ends the method early with the value shown.
            if (_assertionSystem.IsEqual(null, source, "No source.", Frameworks.Assertion.Systems.EErrorMode.NONE))
                return 0f;

            // The source must be an IUpdatableView, because its BaseModel provides the attacking
            // entity whose attack type selects the effects.
            if (_assertionSystem.IsEqual(null, source as IUpdatableView, "Source is not IEntity", Frameworks.Assertion.Systems.EErrorMode.NONE))
                return 0f;

            // A BaseModel that is not an IEntity gives null, and GetAttackType then returns NONE.
            IEntity sourceEntity = (source as IUpdatableView).BaseModel as IEntity;
            EAttackType attackType = GetAttackType(sourceEntity);
            // The modifiers can return 0 during the guided tutorial when the source is an enemy of
            // the player faction.
            float actualDamage = ModifyDamage(source, damage, attackType);

            if (_assertionSystem.IsEqual(null, _entity, "Missing binded entity", Frameworks.Assertion.Systems.EErrorMode.NONE))
                return 0f;

            // Floors health at zero: 30 damage against 20 points leaves 0, not -10.
            if (actualDamage > _entity.HealthPoints)
                _entity.HealthPoints = 0;
            else
                _entity.HealthPoints -= actualDamage;

            // The effects and DamagedEvent use actualDamage, the amount after modifiers, even when
            // it exceeded the remaining health.
            OnDamaged(attackType);
            DamagedEvent damagedEvent = new DamagedEvent(source, Owner, actualDamage);

            // A missing bus returns the remaining points before the death check, so OnDie does not
            // run and no DeathEvent is sent.
            if (_assertionSystem.IsEqual(null, _messageBus, "Missing injected messagebus in health", Frameworks.Assertion.Systems.EErrorMode.NONE))
                return _entity.HealthPoints;


            // DamagedEvent goes to the injected bus before the local bus; DeathEvent below goes to
            // the local bus first.
            _messageBus.Notify(damagedEvent);

            if (_assertionSystem.IsEqual(null, MessageBus, "Missing local messagebus in health", Frameworks.Assertion.Systems.EErrorMode.NONE))
                return _entity.HealthPoints;

            MessageBus.Notify(damagedEvent);

            // Any remainder below 1 counts as death and is set to zero: 0.4 points left after a
            // hit becomes 0, and the method returns 0.
            if (_entity.HealthPoints < 1.0f)
            {
                _entity.HealthPoints = 0;
                OnDie(attackType);
                DeathEvent deathEvent = new DeathEvent(source, Owner);
                MessageBus.Notify(deathEvent);
                _messageBus.Notify(deathEvent);
                return 0f;
            }

            return _entity.HealthPoints;
        }

        /// <summary>
        /// No IsAlive check here, so healing can raise health from 0.
        /// </summary>
        public float ApplyHeal(ITargeteable source, float amount)
        {
            float actualAmount = ModifyHeal(source, amount);

            if (_assertionSystem.IsEqual(null, _entity, "Missing binded entity", Frameworks.Assertion.Systems.EErrorMode.NONE))
                return 0;

            // Caps at capacity: 15 healing at 90 of 100 points becomes 10, and the HealedEvent
            // reports 10.
            if (_entity.HealthPoints + actualAmount > _entity.HealthPointsCapacity)
                actualAmount = _entity.HealthPointsCapacity - _entity.HealthPoints;

            _entity.HealthPoints += actualAmount;
            OnHealed();

            HealedEvent healedEvent = new HealedEvent(source, Owner, actualAmount);

            // A missing bus returns 0 after health has already changed.
            if(_assertionSystem.IsEqual(null, _messageBus, "Missing injected messagebus in Health", Frameworks.Assertion.Systems.EErrorMode.NONE))
            {
                return 0f;
            }
            _messageBus.Notify(healedEvent);

            if (_assertionSystem.IsEqual(null, MessageBus, "Missing local messagebus in Health", Frameworks.Assertion.Systems.EErrorMode.NONE))
            {
                return 0f;
            }
            MessageBus.Notify(healedEvent);

            return _entity.HealthPoints;
        }

        /// <summary>
        /// Resolves the target's model as an IEntity and binds to it. A target that is not a view,
        /// or whose model is not an entity, is logged and leaves the current binding unchanged.
        /// </summary>
        public void BindTo(ITargeteable target)
        {
            IUpdatableView targetView = target as IUpdatableView;

            if (targetView == null)
            {
                Debug.LogError("Target " + target + " is not a view. Impossible to bind to Health component.");
                return;
            }

            IEntity entity = targetView.BaseModel as IEntity;

            if (entity == null)
            {
                Debug.LogError("Model " + targetView.BaseModel + " is not an Entity. Impossible to bind to Health component.");
                return;
            }

            BindTo(entity);
        }

        /// <summary>
        /// Replaces any previous entity, which must be non-null because ShowHealthBar reads its
        /// level and faction. ShowHealthBar followed by HideHealthBar creates or refreshes the
        /// view, then leaves it deactivated until OnDamaged reactivates it.
        /// </summary>
        public void BindTo(IEntity entity)
        {
            if (_healthSubscription != null)
            {
                _healthSubscription.Dispose();
                _healthSubscription = default;
            }

            _entity = entity;
            ShowHealthBar();
            HideHealthBar();

            IsBinded = true;
        }

        public void Unbind()
        {
            if (_healthSubscription != null)
            {
                _healthSubscription.Dispose();
                _healthSubscription = default;
            }

            // With _entity cleared, HealthPoints reads 0, so IsAlive turns false and ApplyDamage
            // returns 0.
            _entity = default;
            HideHealthBar();

            IsBinded = false;
        }

        public void ShowHealthBar()
        {
            // Unity's bool conversion is false for a null or destroyed view, so in either case a
            // new view is requested from the controller.
            if (_battleEntityInfoView == true) {
                _battleEntityInfo.Level = _entity.Level;
                _battleEntityInfo.MaximumHealth = _entity.HealthPointsCapacity;
                _battleEntityInfo.Target = transform;
            } else {
                _battleEntityInfo = new BattleEntityInfo
                {
                    Level = _entity.Level,
                    MaximumHealth = _entity.HealthPointsCapacity,
                    Target = transform
                };
                _battleEntityInfoView = _battleEntityInfoController.Show(_battleEntityInfo);
            }

            _battleEntityInfoView.UpdateView(_battleEntityInfo);

            // Friends of the player faction get ally styling and stay hidden. Among the rest, only
            // a Character flagged as leader is shown; every other entity is styled as an enemy and
            // hidden.
            bool isFriend = _factionsSystem.IsFriend(_playerFaction, _entity.Faction);
            bool isEnemy = !isFriend;
            if(isFriend) {
                _battleEntityInfoView.AsAlly();
                _battleEntityInfoView.Hide();
                return;
            }
            
            Character character = _entity as Character;
            // Entities that are not a Character give null here and fall through to the enemy case.
            bool isCurrentCharacterLeader = character?.IsLeader == true;
            
            if(isCurrentCharacterLeader) {
                _battleEntityInfoView.AsLeader();
                _battleEntityInfoView.Show();
                return;
            }

            _battleEntityInfoView.AsEnemy();
            _battleEntityInfoView.Hide();
        }

        public void HideHealthBar()
        {
            // Hides the view and then deactivates its GameObject; OnDamaged reactivates it on the
            // next hit.
            if (_battleEntityInfoView == true)
            {
                _battleEntityInfoView.Hide();
                _battleEntityInfoView.gameObject.SetActive(value:false);
            }
        }

        private void OnHealthPointsChanges(float healthPoints)
        {
        }

        private float ModifyDamage(ITargeteable source, float damage, EAttackType attackType)
        {
            // During the guided tutorial, damage from any enemy of the player faction drops to 0.
            if (!_tutorialSystem.IsTutorialGuidedFinished && source != null && _factionsSystem.IsEnemy(_playerFaction, source.Faction))
                return 0;

            // Otherwise the status effects scale the damage, taking the attack type into account.
            if (_statusEffectLogic != null)
                return _statusEffectLogic.ModifyDamageReceived(damage, attackType);
            else
                return damage;
        }

        private float ModifyHeal(ITargeteable source, float amount)
        {
            if (_statusEffectLogic != null)
                return _statusEffectLogic.ModifyHealingReceived(amount);
            else
                return amount;
        }

        /// <summary>
        /// Only Character and RoomImprovement carry an attack type; null or any other entity gives
        /// NONE, which OnDamaged and OnDie log as an error.
        /// </summary>
        private static EAttackType GetAttackType(IEntity entity)
        {
            if (entity == null)
                return EAttackType.NONE;

            Character character = entity as Character;
            if (character != null)
                return character.AttackType;

            RoomImprovement improvement = entity as RoomImprovement;
            if (improvement != null)
                return improvement.AttackType;

            return EAttackType.NONE;
        }

        private void OnDamaged(EAttackType attackType)
        {
            // The view must already exist from BindTo; this reactivates the object that
            // HideHealthBar turned off.
            _battleEntityInfoView.gameObject.SetActive(true);

            switch (attackType)
            {
                case EAttackType.MELEE:
                    _hitByMeeleeSounds.Play();
                    _hitByMeleeParticles.Play();
                    break;
                case EAttackType.RANGED:
                    _hitByRangeSounds.Play();
                    _hitByRangeParticles.Play();
                    break;
                // Traps reuse the melee particles and play no sound.
                case EAttackType.TRAP:
                    _hitByMeleeParticles.Play();
                    break;
                default:
                    Debug.LogError("Damage received from attack with no type.");
                    break;
            }
        }

        private void OnHealed()
        {
            _healedSounds.Play();
            _healedParticles.Play();
        }

        private void OnDie(EAttackType attackType)
        {
            // There is no TRAP case, so a trap kill is logged and plays no death effects.
            switch (attackType)
            {
                case EAttackType.MELEE:
                    _dieByMeleeSounds.Play();
                    _dieByMeleeParticles.Play();
                    break;
                case EAttackType.RANGED:
                    _dieByRangeSounds.Play();
                    _dieByRangeParticles.Play();
                    break;
                default:
                    Debug.LogError("Death from attack with no type.");
                    break;
            }
            
            HideHealthBar();
        }

        /// <summary>
        /// Source is the attacker or healer, and Target is this component's Owner.
        /// </summary>
        public abstract class HealthEvent : IMessageBusEvent
        {
            protected HealthEvent(ITargeteable source, ITargeteable target)
            {
                Source = source;
                Target = target;
            }

            public ITargeteable Source { get; private set; }
            public ITargeteable Target { get; private set; }
        }

        public class DamagedEvent : HealthEvent
        {
            public DamagedEvent(ITargeteable source, ITargeteable target, float damage) :
                base(source, target)
            {
                Damage = damage;
            }

            /// <summary>
            /// Damage after modifiers, not limited to the health that was left.
            /// </summary>
            public float Damage { get; private set; }
        }

        public class HealedEvent : HealthEvent
        {
            public HealedEvent(ITargeteable source, ITargeteable target, float amount) :
                base(source, target)
            {
                HealAmount = amount;
            }

            /// <summary>
            /// Amount after modifiers and after the capacity cap.
            /// </summary>
            public float HealAmount { get; private set; }
        }

        public class DeathEvent : HealthEvent
        {
            public DeathEvent(ITargeteable source, ITargeteable target) :
                base(source, target)
            {
            }
        }
    }
}
