/*
 * Runs the nurse's area skill. Setup takes the explosion's range and effect value from the skill's
 * first two final values. Initialize caches the animator and character view. Perform plays the
 * explosion and holds the skill animation on and AI attacks off while it lasts.
 */
using Zaltanix.Zombies.Gameplay.Effects;
using Zaltanix.Zombies.Gameplay.Explosions;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    /// <summary>
    /// Skill performer for the NURSE. Will trigger an explosion that applies its effect to those in range.
    /// </summary>
    public class NurseSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Header("References")]
        public Explosion explosion;

        private CharacterView _casterView;
        private Animator _animator;
        
        /// <summary>
        /// Initialize must run first, since both callbacks use the animator and view it caches.
        /// </summary>
        public void Perform()
        {
            explosion.Play();

            Sequence sequence = DOTween.Sequence();

            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", true);
                _casterView.AiController.CanAttack = false;
            });
            // The pause matches explosion.duration, so with a duration of 2, attacks resume about
            // 2 seconds after the skill starts.
            sequence.AppendInterval(explosion.duration);
            sequence.AppendCallback(() =>
            {
                _animator.SetBool("SkillToggle", false);                
                _casterView.AiController.CanAttack = true;
            });

            sequence.Play();
        }

        public void Setup(Model.Skills.Skill skill)
        {
            explosion.Owner = GetComponent<ITargeteable>();
            // Index 0 of the skill's final values sets the range; index 1 sets the effect value.
            explosion.Range = skill.GetFinalValue(0);

            IEffectApplier effectApplier = explosion.GetComponent<IEffectApplier>();

            if (effectApplier == null)
            {
                Debug.LogError($"Explosion for nurse skill is missing an effect applier, so no effect will take place.");
                // Returning here leaves the owner and range already set on the explosion.
                return;
            }
            
            effectApplier.Value = skill.GetFinalValue(1);
        }

        public void Initialize()
        {
            explosion.Initialize();
            _animator = GetComponentInChildren<Animator>();
            _casterView = GetComponent<CharacterView>();
        }
    }
}
