/*
 * Runs one attack on a target as a step of a skill sequence: it starts the source view's AI
 * attack, makes the source follow the target, and yields every frame until the projectile-wait
 * flag is cleared. A null target or a missing view ends the step without attacking.
 */
using System.Collections;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class AttackAction : SkillActionTargeted
    {
        public AttackAction(Character source, SkillActionsSequence sequence, ITargeteable target) : base(source, sequence, target) { }

        protected override IEnumerator PerformRoutine()
        {
            if (Target == null)
                yield break;
            Debug.Log($"{Source.Name} is attacking {Target}");

            var view = charactersController.FindView(Source);
            if (view != null)
            {
                // The flag is raised before the attack starts so the wait loop below holds until
                // other code clears it.
                view.AiController.isSkillWaitingForProjectile = true;
                view.AiController.StartAttack(Target.AiController);
               
                view.MovementController.FollowTarget(Target.Health.transform);

                while (view.AiController.isSkillWaitingForProjectile)
                {
                    // Following is re-issued whenever locomotion falls idle, so the attacker keeps
                    // chasing a target that moves.
                    if (view.MovementController.Locomotion.State == Zaltanix.Zombies.Utils.Behaviours.AdvancedLocomotion.EState.Idle)
                    {
                        view.MovementController.FollowTarget(Target.Health.transform);
                    }
                       
                    yield return null;
                }
                
            }
            
            yield return null;
        }
    }
}
