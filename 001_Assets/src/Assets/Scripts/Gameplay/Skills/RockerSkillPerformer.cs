/*
 * Applies a Weakness offensive status through the caster's AI controller, with both timings taken
 * from the skill. Setup reads value 0 into _effectDuration and value 1 into _duration. Perform
 * passes them in the order _duration, _effectDuration.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    /// <summary>
    /// A skill performer for the WEAK effect.
    /// </summary>
    public class RockerSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        private CharacterView _casterView;

        private float _duration;
        private float _effectDuration;

	    public void Initialize()
	    {
            _casterView = GetComponent<CharacterView>();
	    }

	    public void Perform()
        {
            _casterView.AiController.SetOffensiveStatus(StatusEffectLogic.EState.Weakness, _duration, _effectDuration);
        }

        public void Setup(Model.Skills.Skill skill)
        {
            _effectDuration = skill.GetFinalValue(0);
            _duration = skill.GetFinalValue(1);
        }
    }
}
