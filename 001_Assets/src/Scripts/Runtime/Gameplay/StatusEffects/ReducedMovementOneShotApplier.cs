/*
 * Slows or speeds a character by stacking the given value onto its MovementSpeed percentage
 * modifier and refreshing movement speed; removal unstacks the same amount. The value is added as
 * given, so with no other percentage, -0.3 on a total of 5 gives 3.5.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public class ReducedMovementOneShotApplier : OneShotStatusEffectApplier
    {
	    public override EStatusEffect Status { get { return EStatusEffect.ReducedMovement; } }

        public override bool IsValidTarget(ITargeteable target)
        {
            if (target is CharacterView) return true;
            return false;
        }

        protected override void ApplyEffect(ITargeteable target, float value)
        {
            var characterView = target as CharacterView;
            // Targets that are not a CharacterView are skipped silently, matching IsValidTarget.
            if (characterView == null) return;

            characterView.Stats.StackPercentageModifier(CharacterStats.EStat.MovementSpeed, value);
            characterView.MovementController.RefreshMovementSpeed();
        }

        protected override void RemoveEffect(ITargeteable target, float value)
        {
            var characterView = target as CharacterView;
            if (characterView == null) return;

            // Remove receives its own value argument rather than the stored Value, so the caller
            // must pass the same amount used in Apply to return the modifier to its prior level.
            characterView.Stats.UnstackPercentageModifier(CharacterStats.EStat.MovementSpeed, value);
            characterView.MovementController.RefreshMovementSpeed();
        }
    }
}
