/*
 * Runs a timed volley against the targeted room. Setup reads the attack count, the total firing
 * time and the preparation time from the skill's values. Perform gathers the room's characters and
 * defenses, sorts them by distance from this object, and builds a DOTween sequence. The sequence
 * locks the caster (skill animation on, attacks and movement off), waits the preparation time,
 * fires one attack per evenly spaced interval at the nearest target that is still valid, then
 * unlocks the caster and moves it to the targeted room's grid cell. Initialize must run before
 * Perform, because it caches the view and animator that the callbacks use.
 */
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class SheriffSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;
        [Inject] private FactionsSystem _factionsSystem;
        [Inject] private SquadController _squadController;
        private CharacterView _casterView;
        private Animator _animator;
        /// <summary>
        /// The attack count is floored from the skill's first value. With zero attacks the loop
        /// adds nothing, so the interval division below is never used.
        /// </summary>
        private int _attacksCount;
        private float _duration;
        private float _preparationDuration;

        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            var targets = FindTargets();
            // An empty room schedules nothing, so the caster is never locked. A room that holds
            // only invalid targets still runs the whole sequence, and each shot is skipped.
            if (targets.Count < 1) return;

            // Example: 6 seconds over 3 attacks gives a 2-second gap before each shot, so shots
            // land 2, 4 and 6 s after the preparation ends.
            var intervals = _duration / _attacksCount;
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", true);
                _casterView.AiController.CanAttack = false;
                _casterView.MovementController.ToggleMovementLogic(false, false);
            });
            sequence.AppendInterval(_preparationDuration);
            for (int i = 0; i < _attacksCount; i++)
            {
                sequence.AppendInterval(intervals);
                sequence.AppendCallback(() =>
                {
                    // The target is chosen when each shot fires. A target killed by an earlier
                    // shot is passed over for the next nearest one. The list order itself is fixed
                    // when Perform starts.
                    var target = SelectCurrentTarget(targets);
                    if (target == null) return;
                    // Every shot uses a damage multiplier of 1.
                    _casterView.AiController.PerformAttackLegacy(target.AiController, 1f);
                });
            }
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true, false);
                // The room is read when this closing callback runs, not when Perform starts.
                var x = _casterView.Model.Skill.TargettedRoom.X;
                var y = _casterView.Model.Skill.TargettedRoom.Y;
                _squadController.MoveCharacterToPositionInGrid(_casterView, x, y, true, false);
            });

            sequence.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            // Skill values by index: 0 is the attack count (3.7 becomes 3), 1 is the total firing
            // time, 2 is the preparation delay.
            _attacksCount = Mathf.FloorToInt(skill.GetFinalValue(0));
            _duration = skill.GetFinalValue(1);
            _preparationDuration = skill.GetFinalValue(2);
        }

        /// <summary>
        /// Walks the distance-sorted list and returns the first valid entry, so the nearest valid
        /// target wins. Returns null when no entry is valid.
        /// </summary>
        private ITargeteable SelectCurrentTarget(System.Collections.Generic.List<ITargeteable> targets)
        {
            foreach (var target in targets)
            {
                if (IsValidTarget(target))
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Dead targets, trap and barbed-wire improvements, and anything friendly to the caster's
        /// faction are rejected.
        /// </summary>
        private bool IsValidTarget(ITargeteable target)
        {
            if (!target.Health.IsAlive) return false;
            if (target is TrapImprovementView) return false;
            if (target is BarbedWireImprovementView) return false;
            if (_factionsSystem.IsFriend(target.Faction, _casterView.Faction)) return false;
            return true;
        }

        private System.Collections.Generic.List<ITargeteable> FindTargets()
        {
            var targets = new System.Collections.Generic.List<ITargeteable>();
            // Characters and defenses are merged into one list before sorting, so either kind can
            // be the nearest target.
            targets.AddRange(_skillSystem.FindCharactersInRoom(_casterView.Model.Skill.TargettedRoom));
            targets.AddRange(_skillSystem.FindDefensesInRoom(_casterView.Model.Skill.TargettedRoom));
            targets = SortByDistance(targets);
            return targets;
        }

        private System.Collections.Generic.List<ITargeteable> SortByDistance(System.Collections.Generic.List<ITargeteable> targets)
        {
            // Sorts in place and returns the same list. Null entries go to the end. Equal
            // distances compare as 0, and List.Sort is unstable, so tied targets may come in any
            // order.
            targets.Sort((a, b) =>
            {
                if(a == null && b == null) return 0;
                if(a == null) return 1;
                if(b == null) return -1;
                var distanceA = Vector3.Distance(a.Position, transform.position);
                var distanceB = Vector3.Distance(b.Position, transform.position);
                if (distanceA < distanceB) return -1;
                if (distanceB < distanceA) return 1;
                return 0;
            });
            return targets;
        }
    }
}
