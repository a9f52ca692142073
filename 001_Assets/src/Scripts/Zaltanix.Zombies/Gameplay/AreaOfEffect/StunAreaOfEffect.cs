/*
 * Stun area: targets entering, or found in range at a cycle start, are stunned through the
 * serialized StunStatusEffectApplier, and all but the Owner are released at the end of each cycle
 * or when they leave. Nothing happens when no applier is assigned.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.StatusEffects;
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.AreaOfEffect
{
    public class StunAreaOfEffect : AreaOfEffect
    {
        [SerializeField]
        private StunStatusEffectApplier _stunStatus;

        protected override void OnTargetEnter(ITargeteable target)
        {
            ApplyEffect(target);
        }

        protected override void OnTargetLeave(ITargeteable target)
        {
            RemoveEffect(target);
        }

        protected override void OnCycleStart(int cycle)
        {
            List<ITargeteable> targetsInRange = TargetTracker.GetTargetsInRange();

            foreach (var target in targetsInRange)
            {
                // Cycle starts skip the Owner, while OnTargetEnter has no such check.
                if (target == Owner)
                {
                    continue;
                }

                ApplyEffect(target);
            }
        }

        protected override void OnCycleFinish(int cycle)
        {
            List<ITargeteable> affectedTargets = new List<ITargeteable>(AffectedTargets);

            foreach (var affectedTarget in affectedTargets)
            {
                if (affectedTarget == Owner)
                {
                    continue;
                }

                RemoveEffect(affectedTarget);
            }
        }

        protected override void ApplyEffectImplementation(ITargeteable target)
        {
            if (_stunStatus != null)
            {
                // The stun lasts twice the cycle length and at least 0.2 seconds: CycleDuration 2
                // gives 4, and CycleDuration 0.05 gives 0.2. The stun outlasts the cycle, so
                // OnCycleFinish removes it explicitly.
                _stunStatus.Apply(target, Math.Max(CycleDuration * 2, 0.2f));
            }
        }

        protected override void RemoveEffectImplementation(ITargeteable target)
        {
            if (_stunStatus != null)
            {
                _stunStatus.Remove(target, 0f);
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnFinish()
        {
        }
    }
}
