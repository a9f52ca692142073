/*
 * Skill step that drives the caster toward a target with a linear DOTween move. The core collider
 * and movement logic are switched off during the move. Every tween update re-aims the end point at
 * the target's current position. The routine ends once OnDashTweenUpdate finds the caster close
 * enough on x. After that it kills the tween and turns collider and movement back on.
 */
using System.Collections;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class DashAction : SkillActionTargeted
    {
        private float _dashSpeed;
        private CharacterView _ownerView;
        private Tweener _moveTweener;
        
        private bool _arrivedToDestination;
        
        public DashAction(Character source, SkillActionsSequence sequence, ITargeteable target, CharacterView ownerView, float dashSpeed) : base(source, sequence, target)
        {
            _dashSpeed = dashSpeed;
            _ownerView = ownerView;
        }

        protected override IEnumerator PerformRoutine()
        {
            _ownerView.CoreCollider.enabled = false;
            _ownerView.MovementController.OnSkillToggle(true);
            // Time equals distance over speed; 10 units at speed 5 gives 2 seconds.
            float duration = Vector3.Distance(_ownerView.transform.position, Target.Position) / _dashSpeed;

            _moveTweener = _ownerView.transform
                .DOMove(Target.Position, duration)
                .SetEase(Ease.Linear)
                .OnUpdate(OnDashTweenUpdate);
            
            _moveTweener.Play();

            // Only OnDashTweenUpdate sets this flag, so the step waits purely on the distance
            // check.
            while (!_arrivedToDestination)
            {
                yield return null;
            }
            
            // Kill(false) stops the tween without jumping to its end, so the caster stays where
            // the check stopped it.
            _moveTweener.Kill(false);
            _moveTweener = null;

            _ownerView.MovementController.OnSkillToggle(false);
            _ownerView.CoreCollider.enabled = true;
            yield return null;
        }
        
        private void OnDashTweenUpdate()
        {
            // Only the x gap is compared, against 1.5 times the attack range at the caster's
            // level; a range of 2 stops the dash inside 3 units.
            if (Mathf.Abs(_ownerView.transform.position.x - Target.Position.x) < _ownerView.Model.GetRangeOfAttack(_ownerView.Model.Level)*1.5f)
            {
                _arrivedToDestination = true;
            }
            else
            {
                
                // Re-targets a moving target. Recomputing the duration from the remaining distance
                // keeps the speed near dashSpeed, and snapping the start value restarts the tween
                // from the current position.
                _moveTweener.ChangeEndValue(Target.Position, Vector3.Distance(_ownerView.transform.position, Target.Position) / _dashSpeed, true);
            }
        }
    }
}
