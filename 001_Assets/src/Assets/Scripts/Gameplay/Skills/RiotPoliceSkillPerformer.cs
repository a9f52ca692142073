/*
 * Grants the caster immunity to ranged attacks for a set time and raises its shield for that time.
 * Setup takes the duration from skill value 0, Initialize caches the CharacterView, and Perform
 * applies the status and runs the animation sequence.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    /// <summary>
    /// A skill that makes hero immune to ranged attacks for a given period of time.
    /// </summary>
    public class RiotPoliceSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        private float _duration;

        private CharacterView _casterView;

        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
        }
        
        public void Perform()
        {
            Debug.Log($"Making {name} immune to ranged attacks for {_duration} seconds");
            
            // The immunity is applied whether or not an animator is found.
            _casterView.StatusEffect.Apply(StatusEffectLogic.EState.RangedImmunity, _duration);

            Animator animator = _casterView.GetComponentInChildren<Animator>();

            // Without an animator there is no shield animation and attacking is never turned off.
            // With one, attacks stay off for the same _duration the immunity lasts.
            if (animator != null)
            {
                Sequence sequence = DOTween.Sequence();

                sequence.AppendCallback(() =>
                {
                    animator.SetBool("IsShieldRaised", true);
                    animator.SetBool("SkillToggle", true);
                    _casterView.AiController.CanAttack = false;
                });
                
                sequence.AppendInterval(_duration);
                
                sequence.AppendCallback(() =>
                {
                    animator.SetBool("SkillToggle", false);      
                    animator.SetBool("IsShieldRaised", false);                  
                    _casterView.AiController.CanAttack = true;
                });

                sequence.Play();
            }
        }

        public void Setup(Model.Skills.Skill skill)
        {
            _duration = skill.GetFinalValue(0);
        }
    }
}
