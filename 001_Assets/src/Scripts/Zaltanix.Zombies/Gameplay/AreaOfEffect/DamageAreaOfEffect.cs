/*
 * Damage-over-time area whose hit grows with how long each target has stayed inside. Entering
 * targets get a TargetTimeInfo record whose timer Tick advances every frame. At each cycle start
 * every recorded target takes damage read from the DamageSpeed curve at time / Duration, and
 * targets left dead are unregistered and announced as leaving. An optional one-shot effect is
 * attached to a target on its first hit and detached when its effect is removed, and OnStart and
 * OnFinish reset the records so each Play starts with fresh timers.
 */
using System.Collections.Generic;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.AreaOfEffect
{
    public class DamageAreaOfEffect : AreaOfEffect
    {
        public int MinDamage { get; set; }
        public int MaxDamage { get; set; }

        public AnimationCurve DamageSpeed { get; set; }

        /// <summary>
        /// Per-target timer and attached effect; there is at most one record per target, found by
        /// FindTargetTimeInfo.
        /// </summary>
        private class TargetTimeInfo
        {
            public ITargeteable target;
            public float time;
            public OneShotFx fx;
        }

        private List<TargetTimeInfo> _targetTimeInfos;

        [Inject]
        private OneShotFXSystem _oneShotFxSystem;

        public string fxOnTarget;

        /// <summary>
        /// Entry only registers the target; damage comes at cycle starts.
        /// </summary>
        protected override void OnTargetEnter(ITargeteable target)
        {
            RegisterTarget(target);
        }

        protected override void OnTargetLeave(ITargeteable target)
        {
            UnregisterTarget(target);
        }

        protected override void OnStart()
        {
            if (_targetTimeInfos == null)
            {
                _targetTimeInfos = new List<TargetTimeInfo>();
            }
            else
            {
                _targetTimeInfos.Clear();
            }
        }

        /// <summary>
        /// Runs the base setup, then creates or empties the record list.
        /// </summary>
        public void Initialize()
        {
            base.Initialize();

            if (_targetTimeInfos == null)
            {
                _targetTimeInfos = new List<TargetTimeInfo>();
            }
            else
            {
                _targetTimeInfos.Clear();
            }
        }

        protected override void OnFinish()
        {
            foreach (var targetTimeInfo in _targetTimeInfos)
            {
                targetTimeInfo.time = 0;
            }

            List<ITargeteable> affectedTargets = new List<ITargeteable>(AffectedTargets);

            foreach (var affectedTarget in affectedTargets)
            {
                UnregisterTarget(affectedTarget);
            }
        }

        protected override void OnCycleStart(int cycle)
        {
            // Deaths are collected and unregistered after the loop because UnregisterTarget
            // removes from _targetTimeInfos, which is being iterated.
            List<ITargeteable> targetsToRemove = new List<ITargeteable>();
            
            foreach (var targetTimeInfo in _targetTimeInfos)
            {
                ApplyEffect(targetTimeInfo.target);

                if (!targetTimeInfo.target.Health.IsAlive)
                {
                    targetsToRemove.Add(targetTimeInfo.target);
                }
            }

            foreach (var targetToRemove in targetsToRemove)
            {
                UnregisterTarget(targetToRemove);
                messageBus.Notify<TargetLeaves>(new TargetLeaves(this, targetToRemove));
            }
        }

        protected override void OnCycleFinish(int cycle)
        {
        }

        /// <summary>
        /// The effect is spawned once per record, 1.5 units above the target, and parented to the
        /// target's AI controller transform so it follows the target.
        /// </summary>
        protected override void ApplyEffectImplementation(ITargeteable target)
        {
            int damage = CalculateDamage(target);
            float damageApplied = target.Health.ApplyDamage(Owner, damage);

            var targetTimeInfo = FindTargetTimeInfo(target);

            if (targetTimeInfo.fx == null && !string.IsNullOrEmpty(fxOnTarget))
            {
                targetTimeInfo.fx = _oneShotFxSystem.Play(fxOnTarget, target.Position + Vector3.up * 1.5f);
                targetTimeInfo.fx.transform.SetParent(target.AiController.transform);
            }
        }

        /// <summary>
        /// Returns when the target has no record. Otherwise the effect is moved back under the FX
        /// system's transform before it stops.
        /// </summary>
        protected override void RemoveEffectImplementation(ITargeteable target)
        {
            var targetTimeInfo = FindTargetTimeInfo(target);

            if (targetTimeInfo == null)
            {
                return;
            }

            if (targetTimeInfo.fx != null)
            {
                targetTimeInfo.fx.transform.SetParent(_oneShotFxSystem.transform);
                targetTimeInfo.fx.Stop();
                targetTimeInfo.fx = null;
            }
        }

        protected override void Tick(float deltaTime)
        {
            if (_targetTimeInfos == null)
            {
                return;
            }

            foreach (var targetTimeInfo in _targetTimeInfos)
            {
                if (targetTimeInfo == null)
                {
                    continue;
                }

                targetTimeInfo.time += deltaTime;
            }
        }

        private TargetTimeInfo FindTargetTimeInfo(ITargeteable target)
        {
            if (_targetTimeInfos == null)
            {
                return null;
            }

            foreach (var targetTimeInfo in _targetTimeInfos)
            {
                if (targetTimeInfo == null)
                {
                    continue;
                }

                if (targetTimeInfo.target == target)
                {
                    return targetTimeInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// A target that re-enters keeps its record, but its timer restarts at 0, so its damage
        /// ramp starts over.
        /// </summary>
        private void RegisterTarget(ITargeteable target)
        {
            if (!IsInitialized)
            {
                Initialize();
            }

            TargetTimeInfo targetTimeInfo = FindTargetTimeInfo(target);

            if (targetTimeInfo != null)
            {
                targetTimeInfo.time = 0;
            }
            else
            {
                targetTimeInfo = new TargetTimeInfo
                {
                    target = target,
                    time = 0
                };

                _targetTimeInfos.Add(targetTimeInfo);
            }
        }

        /// <summary>
        /// The record is removed before RemoveEffect, which does nothing for targets that were
        /// never damaged.
        /// </summary>
        private void UnregisterTarget(ITargeteable target)
        {
            if (!IsInitialized)
            {
                Initialize();
            }

            TargetTimeInfo targetTimeInfo = FindTargetTimeInfo(target);
            if (targetTimeInfo == null)
            {
                return;
            }

            _targetTimeInfos.Remove(targetTimeInfo);

            RemoveEffect(target);
        }

        /// <summary>
        /// Example: MinDamage 10, MaxDamage 30, time 3 and Duration 6 give t 0.5. If the curve maps
        /// that to 0.33, Lerp gives 16.6 and the floor is 16. Mathf.Lerp clamps t to 0..1, so
        /// damage stays between the two bounds.
        /// </summary>
        private int CalculateDamage(ITargeteable target)
        {
            var targetTimeInfo = FindTargetTimeInfo(target);
            float t = targetTimeInfo.time / Duration;
            t = DamageSpeed.Evaluate(t);

            return Mathf.FloorToInt(Mathf.Lerp(MinDamage, MaxDamage, t));
        }
    }
}
