/*
 * Stuns through the AIEntityController on this object when performed. Setup reads the stun
 * duration from the skill's first final value and Initialize caches the controller; both must run
 * before Perform.
 */
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class BikerSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        private AIEntityController _aiEntityController;
        
        private float _duration;
        
        public void Initialize()
        {
            _aiEntityController = GetComponent<AIEntityController>();
        }
        
        public void Perform()
        {
            _aiEntityController.SetOffensiveStatus(StatusEffectLogic.EState.Stunned, -1, _duration);
        }

        public void Setup(Skill skill)
        {
            // Final value 0 is the stun duration passed to SetOffensiveStatus in Perform.
            _duration = skill.GetFinalValue(0);
        }
    }
}
