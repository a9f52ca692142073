/*
 * Timed status effect that slows characters. Applying it stacks a percentage modifier on the
 * character's movement speed, and removing it unstacks the same value. Both steps get the same
 * number because the base class stores the value from Apply and passes it back to RemoveEffect
 * when the timer ends.
 */
using Zaltanix.Zombies.Model.Skills.Actions;

using UnityEngine;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Gameplay.Stats;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public class ReducedMovementTimedApplier : TimedStatusEffectApplier
    {
        public override EStatusEffect Status => EStatusEffect.ReducedMovement;
        
        public ReducedMovementTimedApplier()
        {
        }

        /// <summary>
        /// Only CharacterViews qualify. For any other target the base Apply returns early, so no
        /// state changes and no event is posted.
        /// </summary>
        public override bool IsValidTarget(ITargeteable target)
        {
            return (target is CharacterView);
        }

        protected override void ApplyEffect(ITargeteable target, float value)
        {
            CharacterView character = target as CharacterView;
            if (character == null)
            {
                return;
            }

            // The value given to Apply is used unchanged as the percentage, so RemoveEffect must
            // receive the identical value to undo it.
            character.Stats.StackPercentageModifier(CharacterStats.EStat.MovementSpeed, value);
        }

        protected override void RemoveEffect(ITargeteable target, float value)
        {
            CharacterView character = target as CharacterView;
            if (character == null)
            {
                return;
            }

            character.Stats.UnstackPercentageModifier(CharacterStats.EStat.MovementSpeed, value);
        }
    }
}
