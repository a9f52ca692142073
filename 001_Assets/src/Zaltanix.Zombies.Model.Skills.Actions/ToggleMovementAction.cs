/*
 * Skill step that switches the caster view's sight and movement logic on or off together with one
 * flag, then completes a frame later. Nothing here restores them, so a step that passes false
 * needs a later step that passes true.
 */
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Controllers.Characters;
using System.Collections;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class ToggleMovementAction : SkillAction
    {
        private CharacterView _ownerView;
        bool _toggle;
        public ToggleMovementAction(Character source, SkillActionsSequence sequence, CharacterView ownerView, bool toggle) : base(source, sequence)
        {
            _ownerView = ownerView;
            _toggle = toggle;
        }

        protected override IEnumerator PerformRoutine()
        {
            _ownerView.SightLogic.ToggleLooking(_toggle);
            _ownerView.MovementController.ToggleMovementLogic(_toggle);
            yield return null;
        }
    }
}
