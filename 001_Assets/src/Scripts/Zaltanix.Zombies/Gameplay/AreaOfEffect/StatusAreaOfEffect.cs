/*
 * Area that puts a status on targets inside it: every entering target and every target in range at
 * a cycle start gets it, and all targets but the Owner lose it when the cycle ends or when they
 * leave. A serialized switch picks between the legacy call taking an EState and the newer call
 * taking an EStatusEffect with a value. affectsOwner decides whether the Owner is included, and if
 * it is, the Owner is covered from start to finish.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.StatusEffects;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.AreaOfEffect
{
    public class StatusAreaOfEffect : AreaOfEffect
    {
        public StatusEffectLogic.EState state;
        /// <summary>
        /// Defaults to float.MaxValue so the status lasts until this area removes it.
        /// </summary>
        public float statusEffectDuration = float.MaxValue;
        public bool affectsOwner = true;
        
        [HeaderAttribute("Legacy")] 
        [SerializeField]
        private bool _useLegacyStatus = true;
        
        [SerializeField]
        private EStatusEffect statusEffect;
        [SerializeField]
        private float value;
        
        protected override void OnTargetEnter(ITargeteable target)
        {
            if (target == Owner && !affectsOwner)
            {
                return;
            }

            ApplyEffect(target);
        }

        protected override void OnTargetLeave(ITargeteable target)
        {
            RemoveEffect(target);
        }

        protected override void OnStart()
        {
            if (affectsOwner && Owner != null)
            {
                ApplyEffect(Owner);
            }
        }

        protected override void OnFinish()
        {
            if (affectsOwner && Owner != null)
            {
                RemoveEffect(Owner);
            }
        }

        protected override void OnCycleStart(int cycle)
        {
            List<ITargeteable> targetsInRange = TargetTracker.GetTargetsInRange();

            foreach (var target in targetsInRange)
            {
                if (target == Owner && !affectsOwner)
                {
                    continue;
                }

                ApplyEffect(target);
            }
        }

        /// <summary>
        /// The Owner is skipped so a status applied to it at start stays until OnFinish.
        /// </summary>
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
            if (_useLegacyStatus)
            {
                // The legacy path passes 0 as its value; value is used only by the newer path.
                target.StatusEffect.Apply(state, statusEffectDuration, 0f);
            }
            else
            {
                target.StatusEffect.ApplyStatus(statusEffect, statusEffectDuration, value);
            }
        }

        protected override void RemoveEffectImplementation(ITargeteable target)
        {
            if (_useLegacyStatus)
            {
                target.StatusEffect.CancelEffect(state);
            }
            else
            {
                target.StatusEffect.RemoveStatus(statusEffect);
            }
        }
    }
}
