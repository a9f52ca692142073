/*
 * Dashes the caster to one enemy in the skill's targeted room and then starts a normal attack on
 * it. FindTarget sorts the room's characters with ranged attackers first, then by distance. It
 * returns the first one that is neither the caster nor a friendly faction. During the dash the
 * caster has melee and ranged immunity, and a DOTween sequence toggles the animator, blocks AI
 * attacks, moves the transform and then aims the AI at the target. Initialize caches the view and
 * animator, and Setup sets the dash duration; both must run before Perform.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using static Zaltanix.Zombies.Model.Combat.Damage;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class HockeySkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SkillSystem _skillSystem;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private FactionsSystem _factionsSystem;
        
        private CharacterView _casterView;

        private Animator _animator;
        
        private float _tweenDuration;

        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            var target = FindTarget();
            
            // With no enemy in the room, nothing happens: no immunity, animation or movement.
            if (target == null)
                return;

            // Both immunities last exactly as long as the move tween, so they cover the whole
            // dash.
            _casterView.StatusEffect.Apply(StatusEffectLogic.EState.MeleeImmunity, _tweenDuration, 0f);
            _casterView.StatusEffect.Apply(StatusEffectLogic.EState.RangedImmunity, _tweenDuration, 0f);

            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", true);
                // CanAttack stays false during the move so the AI does not start its own attack
                // mid-dash.
                _casterView.AiController.CanAttack = false;
            });

            // target.Position is read once when the sequence is built, so the dash ends where the
            // target stood at cast time even if it moves.
            seq.Append(transform.DOMove(target.Position, _tweenDuration).SetEase(Ease.InOutCubic));

            seq.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                // Attacking is re-enabled before StartAttack so the AI can act on the chosen
                // target right away.
                _casterView.AiController.StartAttack(target.AiController);
            });

            seq.Play();
        }

        public void Setup(Skill skill)
        {
            _tweenDuration = skill.GetFinalValue(0);
        }

        private ITargeteable FindTarget()
        {
            var skill = _casterView.Model.Skill;
            var targets = _skillSystem.FindCharactersInRoom(skill.TargettedRoom);
            targets = SortByTypeAndDistance(targets);
            
            foreach (var target in targets)
            {
                // The room's character list can include the caster itself, so it is skipped.
                if (target == _casterView)
                    continue;
                
                if (_factionsSystem.IsFriend(target.Faction, _casterView.Faction))
                    continue;
                
                return target;
            }
            
            return null;
        }

        /// <summary>
        /// Orders nulls last, then non-CharacterView entries after CharacterViews, then ranged
        /// before melee, then nearest first. For example, a ranged enemy at 5m sorts ahead of a
        /// melee enemy at 2m, and two melee enemies at 2m and 3m keep that order.
        /// </summary>
        private List<ITargeteable> SortByTypeAndDistance(List<ITargeteable> targets)
        {
            targets.Sort((a, b) =>
            {
                if (a == null && b == null)
                    return 0;

                if (a == null)
                    return 1;

                if (b == null)
                    return -1;

                // Attack type is only available through CharacterView, so other ITargeteable kinds
                // cannot be ranked and go after characters.
                var characterA = a as CharacterView;
                var characterB = b as CharacterView;
                if (characterA == null && characterB == null)
                    return 0;

                if (characterA == null)
                    return 1;

                if (characterB == null)
                    return -1;

                var isARangedAttack = characterA.Model.AttackType == EAttackType.RANGED;
                var isBRangedAttack = characterB.Model.AttackType == EAttackType.RANGED;
                if (isARangedAttack && isBRangedAttack || 
                    !isARangedAttack && !isBRangedAttack)
                {
                    //Order by distance
                    float distanceA = Vector3.Distance(transform.position, a.Position);
                    float distanceB = Vector3.Distance(transform.position, b.Position);
                    if (distanceA < distanceB)
                        return -1;
                    
                    if (distanceB < distanceA)
                        return 1;
                }
                else
                {
                    //Order by attack type
                    if (isARangedAttack)
                        return -1;
                    
                    if (isBRangedAttack)
                        return 1;
                }
                
                // Reached for equal distances; List.Sort is unstable, so tied targets can come out
                // in either order.
                return 0;
            });
            
            return targets;
        }
    }
}
