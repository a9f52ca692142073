/*
 * Skill step that applies a status effect for a set duration to its target, and does nothing if
 * the caster is already dead.
 */
using System.Collections;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class ApplyStatusAction : SkillActionTargeted
    {
        public float Duration { get; private set; }
        
        private StatusEffectLogic.EState _status;

        public ApplyStatusAction(Character source, SkillActionsSequence sequence, ITargeteable target, StatusEffectLogic.EState status, float duration)
            : base(source, sequence, target)
        {
            Duration = duration;
            _status = status;
        }

        protected override IEnumerator PerformRoutine()
        {
            // charactersController is injected into SkillAction, so this action must be
            // Zenject-injected before Perform, as the sequence builders do.
            var charView = charactersController.FindView(Source);
            // A dead caster ends the step at once; it still counts as completed.
            if (!charView.Health.IsAlive)
                yield break;
            
            Target.StatusEffect.Apply(_status, Duration);
            
            // Completion is reported one frame after the effect is applied.
            yield return null;
        }
    }
}
