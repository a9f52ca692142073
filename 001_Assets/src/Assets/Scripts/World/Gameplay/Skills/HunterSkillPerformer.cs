/*
 * Roots the caster for a preparation time and then sends it to the skill's targeted room. The
 * first callback disables movement and attacks, raises SkillToggle and applies melee immunity.
 * After `_preparationDuration`, the second callback restores attacks and movement and forces a
 * grid move to the room. Setup fills both durations from skill values 0 and 1.
 */
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class HunterSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject] private SquadController _squadController;

        private CharacterView _casterView;

        private Animator _animator;

        private float _effectDuration;

        private float _preparationDuration;
        
        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _animator = GetComponentInChildren<Animator>();
        }

        public void Perform()
        {
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                _casterView.MovementController.ToggleMovementLogic(false, false);
                _casterView.AiController.CanAttack = false;
                _animator.SetBool("SkillToggle", true);

                // The immunity is timed from the start of the sequence, so whether it ends before
                // or after the preparation wait depends on how the two skill values compare.
                _casterView.StatusEffect.Apply(StatusEffectLogic.EState.MeleeImmunity, _effectDuration, 0f);
            });

            seq.AppendInterval(_preparationDuration);
            seq.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);
                _casterView.AiController.CanAttack = true;
                // Movement logic is turned back on before the grid move is requested.
                _casterView.MovementController.ToggleMovementLogic(true, false);
                // The room coordinates are read when the callback runs, not when Perform is
                // called.
                var roomX = _casterView.Model.Skill.TargettedRoom.X;
                var roomY = _casterView.Model.Skill.TargettedRoom.Y;
                _squadController.MoveCharacterToPositionInGrid(_casterView, roomX, roomY, forceMovement: true);
            });
        }

        public void Setup(Model.Skills.Skill skill)
        {
            _effectDuration = skill.GetFinalValue(0);
            _preparationDuration = skill.GetFinalValue(1);
        }
    }
}
