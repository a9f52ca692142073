/*
 * Gives the caster a temporary flat damage bonus. Setup reads the bonus, the preparation time and
 * the boost duration. Perform starts a removal coroutine, plays the boost particles, stops
 * movement and plays the skill animation; after the preparation time it stacks the bonus and
 * restores movement. The removal timer starts at cast time, not when the bonus is applied.
 * Example: duration 10 and preparation 2 leave the bonus active for about 8 s.
 */
using System.Collections;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class ZombieChineseSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        private AIEntityController _aiEntityController;
        private float _duration;
        private float _preparationDuration;
        private float _damageBoost;
        
        /// <summary>
        /// These are assigned in the inspector; Initialize does not look them up.
        /// </summary>
        [SerializeField] private CharacterView _casterView;
        [SerializeField] private Animator _animator;
        [SerializeField] private ParticleSystem _boostParticles;

        public void Initialize()
        {
            _aiEntityController = GetComponent<AIEntityController>();
        }

        public void Perform()
        {
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                StopCoroutine(TurnOffBoost(_duration));
                StartCoroutine(TurnOffBoost(_duration));
                if (_boostParticles != null) _boostParticles.Play();
                _casterView.MovementController.ToggleMovementLogic(false, false);
                _animator.SetBool("SkillToggle", true);
            });
            sequence.AppendInterval(_preparationDuration);
            sequence.AppendCallback(() =>
            {
                // The same _damageBoost value is unstacked in TurnOffBoost, so it must not change
                // between the two. A Setup in between would remove a different amount.
                _casterView.Stats.StackFlatModifier(CharacterStats.EStat.Damage, _damageBoost);
                _animator.SetBool("SkillToggle", false);
                _casterView.MovementController.ToggleMovementLogic(true, false);
            });
            sequence.Play();
        }

        private IEnumerator TurnOffBoost(float delay)
        {
            // WaitForSeconds uses scaled game time.
            yield return new WaitForSeconds(delay);
            _casterView.Stats.UnstackFlatModifier(CharacterStats.EStat.Damage, _damageBoost);
            if (_boostParticles != null) _boostParticles.Stop();
        }

        public void Setup(Skill skill)
        {
            // Skill values by index: 0 damage bonus, 1 preparation delay, 2 boost duration counted
            // from the cast.
            _damageBoost = skill.GetFinalValue(0);
            _preparationDuration = skill.GetFinalValue(1);
            _duration = skill.GetFinalValue(2);
        }
    }
}
