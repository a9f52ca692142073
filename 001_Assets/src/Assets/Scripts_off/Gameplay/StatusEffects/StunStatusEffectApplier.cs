/*
 * Timed status effect that stuns a character. Applying it switches off sight, movement and
 * attacking and sets the animator's StunToggle flag. Removing it turns sight and movement back on,
 * resets the AI controller and starts its patrol, then clears the flag.
 */
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public class StunStatusEffectApplier : TimedStatusEffectApplier
    {
        public override EStatusEffect Status => EStatusEffect.Stunned;
        
        public StunStatusEffectApplier() 
            : base()
        {
        }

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

            character.SightLogic.ToggleLooking(false);
            character.MovementController.ToggleMovementLogic(false, false);
            // Attacking is switched off here but never switched back on in RemoveEffect; recovery
            // goes through Clean and ConfigurePatrol instead.
            character.AiController.ToggleAttack(false);
            character.MovementController.Locomotion.animator.SetBool("StunToggle",true);
        }

        protected override void RemoveEffect(ITargeteable target, float value)
        {
            CharacterView character = target as CharacterView;
            if (character == null)
            {
                return;
            }

            character.SightLogic.ToggleLooking(true);
            character.MovementController.ToggleMovementLogic(true, true);
            // The AI is cleaned and sent back to patrol rather than resumed, so whatever it was
            // doing before the stun does not carry over.
            character.AiController.Clean();
            character.AiController.ConfigurePatrol();
            
            character.MovementController.Locomotion.animator.SetBool("StunToggle",false);
        }
    }
}
