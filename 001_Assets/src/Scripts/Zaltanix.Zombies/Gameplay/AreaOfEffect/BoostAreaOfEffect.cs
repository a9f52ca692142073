/*
 * Stat boost area: each target that enters, and each target in range at a cycle's start, gets a
 * flat and a percentage modifier on one character stat, removed when it leaves or when the cycle
 * ends. The Owner is boosted once at start and unboosted at finish, and the cycle hooks skip it so
 * its boost lasts the whole run.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Gameplay.AreaOfEffect
{
    public class BoostAreaOfEffect : AreaOfEffect
    {
        /// <summary>
        /// Both amounts are stacked on apply and unstacked with the same values on removal, so the
        /// stat returns to where it was as long as these fields are not changed in between.
        /// </summary>
        public float boostFlat;
        public float boostFactor;
        public CharacterStats.EStat stat;

        protected override void OnTargetEnter(ITargeteable target)
        {
            ApplyEffect(target);
        }

        protected override void OnTargetLeave(ITargeteable target)
        {
            RemoveEffect(target);
        }

        protected override void OnStart()
        {
            if (Owner != null)
            {
                ApplyEffect(Owner);
            }
        }

        protected override void OnFinish()
        {
            if (Owner != null)
            {
                RemoveEffect(Owner);
            }
        }

        protected override void OnCycleStart(int cycle)
        {
            // Targets already affected get the boost again only if stackableEffect is set, as
            // ApplyEffect decides.
            List<ITargeteable> targetsInRange = TargetTracker.GetTargetsInRange();

            foreach (var target in targetsInRange)
            {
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

        /// <summary>
        /// Targets that are not a CharacterView stay in AffectedTargets, but their stats are left
        /// untouched.
        /// </summary>
        protected override void ApplyEffectImplementation(ITargeteable target)
        {
            CharacterView character = target as CharacterView;

            if (character == null)
            {
                return;
            }

            character.Stats.StackFlatModifier(stat, boostFlat);
            character.Stats.StackPercentageModifier(stat, boostFactor);
        }

        protected override void RemoveEffectImplementation(ITargeteable target)
        {
            CharacterView character = target as CharacterView;

            if (character == null)
            {
                return;
            }

            character.Stats.UnstackFlatModifier(stat, boostFlat);
            character.Stats.UnstackPercentageModifier(stat, boostFactor);
        }
    }
}
