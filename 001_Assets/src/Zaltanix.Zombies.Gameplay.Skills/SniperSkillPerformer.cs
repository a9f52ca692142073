/*
 * Fires one charged shot at the nearest valid target the caster can see. Setup reads the skill's
 * total time and a damage multiplier. Perform picks the target from a copy of the caster's
 * in-range list. It then builds a DOTween sequence: lock the caster, start the laser particles
 * after 0.17 s, hit the target and stop the laser 1.33 s later, wait out the remaining time, then
 * unlock the caster and move it to the targeted room's grid cell. The target is fixed before the
 * sequence starts.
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
    public class SniperSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [SerializeField] private ParticleSystem _laserParticleSystem;
        
        [Inject] private SkillSystem _skillSystem;
        [Inject] private FactionsSystem _factionsSystem;
        [Inject] private SquadController _squadController;
        
        private CharacterView _casterView;
        private Animator _animator;
        private float _preparationDuration;
        private float _damageMultiplier;

        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            var target = FindTarget();
            // With no valid target in sight nothing is scheduled, and the caster stays free.
            if (target == null) return;
            
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                _casterView.MovementController.ToggleMovementLogic(false, false);
                _casterView.AiController.CanAttack = false;
                _animator.SetBool("SkillToggle", true);
            });
            // A 0.17 s wind-up before the laser appears.
            sequence.AppendInterval(0.17f);
            sequence.AppendCallback(() =>
            {
                _laserParticleSystem.Play(true);
            });
            // The laser runs for 1.33 s, so the hit lands 1.50 s after the sequence starts.
            sequence.AppendInterval(1.33f);
            sequence.AppendCallback(() =>
            {
                // The target chosen in Perform is used as is; its validity is not checked again
                // here.
                _casterView.AiController.PerformAttackLegacy(target.AiController, _damageMultiplier);
                _laserParticleSystem.Stop(true);
            });
            // The wait is the preparation value minus 1.50 minus 0.17. Example: with 3, this wait
            // is 1.33 s, so the closing callback runs 0.17 + 1.33 + 1.33 = 2.83 s after the start.
            sequence.AppendInterval(_preparationDuration - 1.50f - 0.17f);
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true, false);
                var x = _casterView.Model.Skill.TargettedRoom.X;
                var y = _casterView.Model.Skill.TargettedRoom.Y;
                _squadController.MoveCharacterToPositionInGrid(_casterView, x, y, true, false);
            });
            sequence.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            // Skill values by index: 0 is the total time used in the wait above, 1 is the
            // multiplier passed to the attack.
            _preparationDuration = skill.GetFinalValue(0);
            _damageMultiplier = skill.GetFinalValue(1);
        }
        
        private ITargeteable FindTarget()
        {
            // Copied so that sorting does not reorder the sight logic's own collection.
            var targetsOnRange = new System.Collections.Generic.List<ITargeteable>(_casterView.SightLogic.TargetsOnRange);
            targetsOnRange = SortByDistance(targetsOnRange);
            // The list is in distance order, so the first valid entry is the nearest valid target.
            foreach (var target in targetsOnRange)
            {
                if (IsValidTarget(target))
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Same rules as target selection elsewhere: the target must be alive, not a trap or barbed
        /// wire, and not friendly.
        /// </summary>
        private bool IsValidTarget(ITargeteable target)
        {
            if (!target.Health.IsAlive) return false;
            if (target is TrapImprovementView) return false;
            if (target is BarbedWireImprovementView) return false;
            if (_factionsSystem.IsFriend(target.Faction, _casterView.Faction)) return false;
            return true;
        }

        private System.Collections.Generic.List<ITargeteable> SortByDistance(System.Collections.Generic.List<ITargeteable> targets)
        {
            // Sorts in place, with nulls last and ties left in an unspecified order.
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
