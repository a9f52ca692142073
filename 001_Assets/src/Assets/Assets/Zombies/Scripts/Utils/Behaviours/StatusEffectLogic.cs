/*
 * Tracks the status effects on a character and changes the damage it takes because of them. Two
 * paths exist side by side. ApplyStatus adds applier components through the DI container. The
 * obsolete Apply runs one coroutine per EState: it calls a start action, waits for a duration that
 * later applies can extend, then calls an end action. The start and end actions keep
 * CurrentStatusList up to date, bind particle effects and raise the given/removed callbacks passed
 * to the two-argument Initialize. That Initialize must run before any apply, query or cancel,
 * because it creates every dictionary. CancelAllStatus stops everything and blocks further
 * applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.StatusEffects;
using static Zaltanix.Zombies.Model.Combat.Damage;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class StatusEffectLogic : MonoBehaviour, IEnumerable<StatusEffectLogic.EState>, IInitializable
    {
        /// <summary>
        /// Creates applier components on this GameObject so that they also receive injection.
        /// </summary>
        [Inject]
        private DiContainer _diContainer;

        /// <summary>
        /// Found in the parents when Zenject calls Initialize, then passed to every applier's Apply
        /// and Remove.
        /// </summary>
        private ITargeteable _owner;
        public SpriteRenderer StatusSprite;
        /// <summary>
        /// Total seconds per state on the coroutine path. It grows when a running state is applied
        /// again and is set to 0 when the routine ends. Only CancelEffect or CancelAllStatus remove
        /// the key.
        /// </summary>
        private Dictionary<EState, float> _duration;
        /// <summary>
        /// Holds a routine only for states started with a positive duration. Having an entry here
        /// is what makes a later Apply stack onto the state instead of starting it again.
        /// </summary>
        private Dictionary<EState, Coroutine> _coroutines;
        /// <summary>
        /// Magnitude per state, summed over stacked applies. Weakness reads it as a fraction of
        /// extra damage.
        /// </summary>
        private Dictionary<EState, float> _values;
        private Action<EState> _onStatusGiven;
        private Action<EState> _onStatusRemoved;
        /// <summary>
        /// Set by the two-argument Initialize and cleared by CancelAllStatus. While it is false,
        /// Apply rejects every state except ReducedMovement, and running routines leave their loop
        /// at the next check.
        /// </summary>
        private bool _statusEnabled;
        [Inject] private OneShotFXSystem _fxSystem;

        /// <summary>
        /// The particle system shown for each state. Unbinding sets the entry to null instead of
        /// removing it.
        /// </summary>
        private Dictionary<EState, ParticleSystem> _statusParticleSystem;

        /// <summary>
        /// Pooled effect attached while BoostedMovement runs, kept so the end action can stop it.
        /// </summary>
        private OneShotFx _movementBoostFx;

        [Inject]
        public void Initialize()
        {
            _owner = GetComponentInParent<ITargeteable>();
        }

        /// <summary>
        /// A positive duration adds a timed applier. A duration of zero or less adds a one-shot
        /// applier instead.
        /// </summary>
        public void ApplyStatus(EStatusEffect status, float duration = 0, float value = 0)
        {
            if (duration > 0f)
            {
                ApplyTimedStatus(status, duration, value);
                return;
            }
			
            ApplyOneShotStatus(status, value);
        }

        /// <summary>
        /// Every applier component on this GameObject whose status matches is reverted with its own
        /// stored value and then destroyed, so all stacked applications of one status go together.
        /// </summary>
        public void RemoveStatus(EStatusEffect status)
        {
            IStatusEffectApplier[] statusEffecttAppliers = GetComponents<IStatusEffectApplier>();

            foreach (IStatusEffectApplier applier in statusEffecttAppliers)
            {
                if (applier.Status != status)
                    continue;
				
                applier.Remove(_owner, applier.Value);
				
                Destroy(applier as MonoBehaviour);
            }
        }
		
        private void ApplyTimedStatus(EStatusEffect status, float duration, float value = 0)
        {
            TimedStatusEffectApplier applier = AddTimedApplier(status);
			
            applier.Duration = duration;
            applier.Apply(_owner, value);
        }

        private void ApplyOneShotStatus(EStatusEffect status, float value = 0)
        {
            OneShotStatusEffectApplier oneShotApplier = AddOneShotApplier(status);
			
            oneShotApplier.Apply(_owner, value);
        }
		
        /// <summary>
        /// Only ReducedMovement and Stunned map to a timed applier component; every other status
        /// yields null.
        /// </summary>
        private TimedStatusEffectApplier AddTimedApplier(EStatusEffect status)
        {
            switch (status)
            {
                case EStatusEffect.ReducedMovement:
                    return _diContainer.InstantiateComponent<ReducedMovementTimedApplier>(gameObject);
                case EStatusEffect.Stunned:
                    return _diContainer.InstantiateComponent<StunStatusEffectApplier>(gameObject);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only ReducedMovement has a one-shot applier; every other status yields null.
        /// </summary>
        private OneShotStatusEffectApplier AddOneShotApplier(EStatusEffect status)
        {
            switch (status)
            {
                case EStatusEffect.ReducedMovement:
                    return _diContainer.InstantiateComponent<ReducedMovementOneShotApplier>(gameObject);
                default:
                    return null;
            }
        }

        #region State

        /// <summary>
        /// States whose start action has run and whose end action has not yet run. IsAffectedBy and
        /// ModifyDamageReceived read it.
        /// </summary>
        public List<EState> CurrentStatusList { get; private set; }

        public enum EState
        {
            None,
            Stunned,
            Weakness,
            TotalImmunity,
            MeleeImmunity,
            RangedImmunity,
            BoostedMovement,
            BoostedDamage,
			ReducedMovement,
            Max
        }

        /// <summary>
        /// Creates the dictionaries and the list, stores the callbacks, enables applies again after
        /// CancelAllStatus and hides StatusSprite. Stunned is seeded into _duration with 0, so
        /// enumeration includes it before any stun.
        /// </summary>
        public void Initialize(Action<EState> onStatusGiven, Action<EState> onStatusRemoved)
        {
            _coroutines = new Dictionary<EState, Coroutine>();
            _duration = new Dictionary<EState, float>();
            _values = new Dictionary<EState, float>();
            CurrentStatusList = new List<EState>();
            _statusParticleSystem = new Dictionary<EState, ParticleSystem>();

            _duration.Add(EState.Stunned, 0);
            _onStatusGiven = onStatusGiven;
            _onStatusRemoved = onStatusRemoved;
            _statusEnabled = true;

            StatusSprite.enabled = false;
        }

        /// <summary>
        /// Returns the stored total duration for the state, not the time left. It returns 0 if the
        /// state is unknown or its routine has ended. Example: a 2s stun followed by +3s reports 5
        /// until the stun ends, then 0.
        /// </summary>
        public float GetRemainingDuration(EState state)
        {
            float duration = 0;

            if(_duration.TryGetValue(state, out duration))
            {
                return duration;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Summed value for the state, or 0 if it was never applied or was cancelled. A routine
        /// that ends normally leaves its last value in place.
        /// </summary>
        public float GetValue(EState state)
        {
            float value;

            if(_values.TryGetValue(state, out value))
            {
                return value;
            }
            else
            {
                return 0;
            }
        }

        public bool IsAffectedBy(EState state)
        {
            return CurrentStatusList.Contains(state);
        }

        #endregion

        #region Process

        /// <summary>
        /// ReducedMovement goes to ApplyStatus before the enabled check, so it applies even while
        /// disabled. For other states, the first apply stores duration and value and starts a
        /// routine. If the state already holds a routine, the call adds to both values and runs the
        /// state's stacking action. This extends the running routine, because the routine reads the
        /// duration again on every step.
        /// </summary>
        [Obsolete("Use the new ApplyState method for states that support the new status system")]
        public void Apply(EState state, float duration, float value = 0)
        {
            if (state == EState.ReducedMovement)
            {
                ApplyStatus(EStatusEffect.ReducedMovement, duration, value);
                return;
            }

            if (!_statusEnabled)
            {
                Debug.LogWarning("Trying to apply " + state.ToString() + " when the status logic is disabled!");
                return;
            }

            if (state == EState.None)
            {
                return;
            }
            
            Coroutine coroutine;
            Action onStartAction = SelectOnStartAction(state);
            Action onEndAction = SelectOnEndAction(state);
            Action accumulativeAction = SelectOnAccumulativeAction(state);

            if (!_coroutines.TryGetValue(state, out coroutine))
            {
                _duration[state] = duration;
                _values[state] = value;
                coroutine = StartCoroutine(StatusEffectRoutine(state, onStartAction, onEndAction));
                // A zero-duration apply is not stored. Its routine starts and ends inside
                // StartCoroutine, so the next apply starts fresh instead of stacking. Example:
                // Weakness 0.2 for 4s, then 0.3 for 2s while it is active, gives value 0.5 and
                // duration 6.
                if (duration > 0f)
                {
                    _coroutines.Add(state, coroutine);
                }
            }
            else
            {
                _duration[state] += duration;
                _values[state] += value;

                if (accumulativeAction != null)
                {
                    accumulativeAction();
                }

                return;
            }
        }

        /// <summary>
        /// onStartAction runs inside StartCoroutine, before Apply stores the routine. The loop
        /// reads _duration again on every step, so stacked time moves the end. Example: stunned for
        /// 2s at t=10, then +3s at t=11, makes the end time 15. Disabling the logic also ends the
        /// loop.
        /// </summary>
        private IEnumerator StatusEffectRoutine(EState state, Action onStartAction, Action onEndAction)
        {
            onStartAction();

            float startTime = Time.time;

            while (Time.time < startTime + _duration[state] && _statusEnabled)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }

            // Removing the entry before the end action means a later Apply starts a new routine
            // instead of stacking onto a finished one.
            _coroutines.Remove(state);
            _duration[state] = 0;

            onEndAction();
        }

        /// <summary>
        /// Every state except None, ReducedMovement and Max has a start action, and each one adds
        /// its state to CurrentStatusList.
        /// </summary>
        private Action SelectOnStartAction(EState state)
        {
            switch (state)
            {
                case EState.Stunned: return OnStunStart;
                case EState.Weakness: return OnWeaknessStart;
                case EState.TotalImmunity: return OnTotalImmunityStart;
                case EState.MeleeImmunity: return OnMeleeInmunityStart;
                case EState.RangedImmunity: return OnRangedImmunityStart;
                case EState.BoostedMovement: return OnBoostedMovementStart;
                case EState.BoostedDamage: return OnBoostedDamageStart;

                default: return null;
            }
        }

        private Action SelectOnEndAction(EState state)
        {
            switch (state)
            {
                case EState.Stunned: return OnStunEnd;
                case EState.Weakness: return OnWeaknessEnd;
                case EState.TotalImmunity: return OnTotalImmunityEnd;
                case EState.MeleeImmunity: return OnMeleeInmunityEnd;
                case EState.RangedImmunity: return OnRangedImmunityEnd;
                case EState.BoostedMovement: return OnBoostedMovementEnd;
                case EState.BoostedDamage: return OnBoostedDamageEnd;

                default: return null;
            }
        }

        /// <summary>
        /// Only Stunned, Weakness and MeleeImmunity have stacking actions. Other states just add
        /// duration and value with no extra effect.
        /// </summary>
        private Action SelectOnAccumulativeAction(EState state)
        {
            switch (state)
            {
                case EState.Stunned: return OnStunAccumulative;
                case EState.Weakness: return OnWeaknessAccumulative;
                case EState.MeleeImmunity: return OnMeleeInmunityAccumulative;

                default: return null;
            }
        }

        /// <summary>
        /// Disables first so no routine or Apply can go on, then stops all routines. It runs each
        /// active state's end action over a copy of the list, because end actions remove items from
        /// CurrentStatusList. Afterwards everything is cleared, and the two-argument Initialize
        /// must run again to enable applies.
        /// </summary>
        public void CancelAllStatus()
        {
            _statusEnabled = false;
            StopAllCoroutines();
            var temp = new List<EState>(CurrentStatusList);
            foreach (EState state in temp)
            {
                CancelEffect(state);
            }
            CurrentStatusList.Clear();
            _coroutines.Clear();
            _duration.Clear();
            _values.Clear();
        }

        /// <summary>
        /// Does nothing unless the state is in CurrentStatusList. Otherwise it stops the state's
        /// routine and runs its end action, which removes the state from the list and, where
        /// defined, unbinds particles and raises the removed callback. Finally it drops the stored
        /// duration and value.
        /// </summary>
        public void CancelEffect(EState state)
        {
            Coroutine coroutine = null;
            for (int i = 0; i < CurrentStatusList.Count && coroutine == null ;i++)
            {
                if (CurrentStatusList[i] == state) {
                    coroutine = _coroutines[CurrentStatusList[i]];
                }
            }
            if(coroutine == null){return;}
            StopCoroutine(coroutine);
            _coroutines.Remove(state);
            Action onEndAction = SelectOnEndAction(state);
            if (onEndAction != null)
            {
                onEndAction();
            }
            _values.Remove(state);
            _duration.Remove(state);
            _coroutines.Remove(state);
        }

        /// <summary>
        /// Plays the named effect at the status sprite. A particle still bound to the same state is
        /// stopped before the new one replaces it.
        /// </summary>
        private void BindParticleToState(EState state, string fxName)
        {
            var fx = _fxSystem.Play(fxName, StatusSprite.transform.position);

            if (_statusParticleSystem.ContainsKey(state))
            {

                if (_statusParticleSystem[state] != null)
                {
                    _statusParticleSystem[state].Stop();
                }
                _statusParticleSystem[state] = fx.GetComponent<ParticleSystem>();
            }
            else
            {
                _statusParticleSystem.Add(state, fx.GetComponent<ParticleSystem>());
            }
        }

        /// <summary>
        /// Stops the state's particle but keeps the key with a null entry. This is why
        /// BindParticleToState checks for null before stopping.
        /// </summary>
        private void UnbindParticleToState(EState state)
        {
            if (_statusParticleSystem.ContainsKey(state))
            {
                _statusParticleSystem[state].Stop();
                _statusParticleSystem[state] = null;
            }
            else
            {
                Debug.LogError("Trying to remove a non existant particle effect for state! " + state.ToString());
            }
        }
        /// <summary>
        /// Checks run in this order: total immunity, then the immunity for the attack type, then
        /// Weakness. Other attack types skip the type checks. Example: 100 damage with Weakness
        /// value 0.5 returns 150. With RangedImmunity and a RANGED attack it returns 0, whatever
        /// Weakness is.
        /// </summary>
        public float ModifyDamageReceived(float amount, EAttackType attackType)
        {
            if (IsAffectedBy(EState.TotalImmunity))
            {
                return 0;
            }

            switch (attackType)
            {
                case EAttackType.MELEE:
                    if (IsAffectedBy(EState.MeleeImmunity))
                    {
                        return 0;
                    }
                    break;
                case EAttackType.RANGED:
                    if (IsAffectedBy(EState.RangedImmunity))
                    {
                        return 0;
                    }
                    break;
            }

            if (IsAffectedBy(EState.Weakness))
            {
                float bonus = _values[EState.Weakness];
                return amount * (1 + bonus);
            }

            return amount;
        }

        /// <summary>
        /// Passes healing through unchanged; no state alters it.
        /// </summary>
        public float ModifyHealingReceived(float amount)
        {
            return amount;
        }

        #endregion

        #region state logic
        /// <summary>
        /// The log reads the duration that Apply already stored before the routine started.
        /// </summary>
        private void OnStunStart()
        {
            BindParticleToState(EState.Stunned, "FX_StuntSkill");
            Debug.Log("Starting stun for " + name + " for " + _duration[EState.Stunned] + " seconds");
            CurrentStatusList.Add(EState.Stunned);
            if (_onStatusGiven != null)
            {
                _onStatusGiven(EState.Stunned);
            }
        }

        /// <summary>
        /// Empty: stunning again only extends the stun's duration.
        /// </summary>
        private void OnStunAccumulative()
        {
        }

        private void OnStunEnd()
        {
            UnbindParticleToState(EState.Stunned);
            Debug.Log("Ending stun for " + name);
            CurrentStatusList.Remove(EState.Stunned);
            if (_onStatusRemoved != null)
            {
                _onStatusRemoved(EState.Stunned);
            }
        }

        private void OnWeaknessStart()
        {
            BindParticleToState(EState.Weakness, "FX_WeaknessSkill");
            Debug.Log("Starting weakness for " + name + " for " + _duration[EState.Weakness] + " seconds");
            CurrentStatusList.Add(EState.Weakness);
            if (_onStatusGiven != null)
            {
                _onStatusGiven(EState.Weakness);
            }
        }

        /// <summary>
        /// Raises the given callback again on each stack but does not add Weakness to the list a
        /// second time.
        /// </summary>
        private void OnWeaknessAccumulative()
        {
            Debug.Log("Adding weakness for " + name + " for " + _duration[EState.Weakness] + " seconds");
            if (_onStatusGiven != null)
            {
                _onStatusGiven(EState.Weakness);
            }
        }

        private void OnWeaknessEnd()
        {
            UnbindParticleToState(EState.Weakness);
            Debug.Log("Ending weakness for " + name);
            CurrentStatusList.Remove(EState.Weakness);
            if (_onStatusRemoved != null)
            {
                _onStatusRemoved(EState.Weakness);
            }
        }

        private void OnMeleeInmunityStart()
        {
            BindParticleToState(EState.MeleeImmunity, "FX_InvincibilitySkill");
            Debug.Log("Starting MELEEINMUNITY for " + name + " for " + _duration[EState.MeleeImmunity] + " seconds");
            CurrentStatusList.Add(EState.MeleeImmunity);
            if (_onStatusGiven != null)
            {
                _onStatusGiven(EState.MeleeImmunity);
            }
        }

        private void OnMeleeInmunityAccumulative()
        {
        }

        private void OnMeleeInmunityEnd()
        {
            UnbindParticleToState(EState.MeleeImmunity);
            Debug.Log("Ending MELEEINMUNITY for " + name);
            CurrentStatusList.Remove(EState.MeleeImmunity);
            if(_onStatusRemoved != null)
            {
                _onStatusRemoved(EState.MeleeImmunity);
            }
        }

        /// <summary>
        /// TotalImmunity, RangedImmunity and BoostedDamage only change list membership: no
        /// particles and no callbacks.
        /// </summary>
        private void OnTotalImmunityStart()
        {
            CurrentStatusList.Add(EState.TotalImmunity);
        }

        private void OnTotalImmunityEnd()
        {
            CurrentStatusList.Remove(EState.TotalImmunity);
        }

        private void OnRangedImmunityStart()
        {
            CurrentStatusList.Add(EState.RangedImmunity);
        }

        private void OnRangedImmunityEnd()
        {
            CurrentStatusList.Remove(EState.RangedImmunity);
        }

        /// <summary>
        /// Takes a pooled effect, parents it to this object at its origin and plays it.
        /// </summary>
        private void OnBoostedMovementStart()
        {
            CurrentStatusList.Add(EState.BoostedMovement);

            _movementBoostFx = _fxSystem.Provide("FX_BuffMusic");
            if(_movementBoostFx != null)
            {
                _movementBoostFx.transform.SetParent(transform);
                _movementBoostFx.transform.localPosition = Vector3.zero;
                _movementBoostFx.Play();
            }

        }

        /// <summary>
        /// Stops the effect but leaves it parented to this object.
        /// </summary>
        private void OnBoostedMovementEnd()
        {
            CurrentStatusList.Remove(EState.BoostedMovement);
            if(_movementBoostFx != null)
            {
                _movementBoostFx.Stop();
            }
        }

        private void OnBoostedDamageStart()
        {
            CurrentStatusList.Add(EState.BoostedDamage);
        }

        private void OnBoostedDamageEnd()
        {
            CurrentStatusList.Remove(EState.BoostedDamage);
        }
        #endregion

        #region IE

        /// <summary>
        /// Enumerates the keys of _duration. These are the states applied through the coroutine
        /// path and not cancelled since, including finished ones and the seeded Stunned.
        /// </summary>
        public IEnumerator<EState> GetEnumerator()
        {
            return _duration.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
