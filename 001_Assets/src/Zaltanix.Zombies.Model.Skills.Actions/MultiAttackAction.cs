/*
 * Skill step that fires a fixed number of attacks, each one triggered by a skill event from the
 * caster's view rather than by a timer. PerformRoutine registers OnSkillTrigger on the view and
 * switches movement logic off. It then waits until enough triggers have come in or the caster
 * dies, and switches movement back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class MultiAttackAction : SkillAction
    {
        private CharacterView _ownerView;

        private int _amountOfShoots;

        private List<ITargeteable> _targets;

        /// <summary>
        /// Advanced only in OnSkillTrigger; PerformRoutine polls it to know when all shots are
        /// done.
        /// </summary>
        private int _currentShoot = 0;

        public MultiAttackAction(Character source, SkillActionsSequence sequence, List<ITargeteable> targets, int amountOfShoots, CharacterView ownerView) : base(source, sequence)
        {
            _ownerView = ownerView;
            _amountOfShoots = amountOfShoots;
            _targets = targets;
        }

        protected override IEnumerator PerformRoutine()
        {
            _ownerView.MovementController.OnSkillToggle(true);
            _ownerView.SetOnSkillTrigger(OnSkillTrigger);

            while(_currentShoot < _amountOfShoots)
            {
                // Death ends the wait early, even if fewer shots have been fired.
                if (!_ownerView.Health.IsAlive)
                    break;

                yield return null;
            }
            _ownerView.MovementController.OnSkillToggle(false);
            yield return null;
        }

        public void OnSkillTrigger()
        {
            // Extra shots fall on the last target: 3 targets and 5 shots hit indexes 0, 1, 2, 2,
            // 2.
            int index = _currentShoot < _targets.Count ? _currentShoot : _targets.Count - 1;
            _ownerView.AiController.PerformAttackLegacy(_targets[index].AiController, 1);
            _currentShoot++;
        }
    }
}
