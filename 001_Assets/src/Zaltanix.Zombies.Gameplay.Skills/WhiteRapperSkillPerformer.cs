/*
 * Configures the child RadioView and switches it on. Setup unpacks the music duration, the range
 * and two boosts from the skill's value list. Perform writes these into the radio and into its
 * first two boost areas, index 0 for movement and index 1 for damage, before calling TurnOn.
 * Initialize must run first so the radio is found.
 */
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Views.Weapons;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class WhiteRapperSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        private RadioView _radioView;
        private float _musicDuration;
        private float _musicRange;

        private float _movementBoostFactor;
        private float _movementBoost;
        private float _damageBoostFactor;
        private float _damageBoost;

        public void Initialize()
        {
            _radioView = GetComponentInChildren<RadioView>();
        }
        
        public void Perform()
        {
            _radioView.MusicDuration = _musicDuration;
            _radioView.Range = _musicRange;
            
            // Values are written on every Perform, so a Setup with new values takes effect at the
            // next cast.
            var movementBoostAreaOfEffect = _radioView.BoostAreasOfEffect[0];
            movementBoostAreaOfEffect.boostFlat = _movementBoost;
            movementBoostAreaOfEffect.boostFactor = _movementBoostFactor;
            
            var damageBoostAreaOfEffect = _radioView.BoostAreasOfEffect[1];
            damageBoostAreaOfEffect.boostFlat = _damageBoost;
            damageBoostAreaOfEffect.boostFactor = _damageBoostFactor;
            
            // Turned on only after all fields are set, so the radio starts with the current
            // values.
            _radioView.TurnOn();
        }

        public void Setup(Skill skill)
        {
            _musicDuration = skill.GetFinalValue(0);
            _musicRange = skill.GetFinalValue(1);
            _movementBoost = GetBoostFlatValue(skill, 0);
            _movementBoostFactor = GetBoostFactorValue(skill, 0);
            _damageBoost = GetBoostFlatValue(skill, 1);
            _damageBoostFactor = GetBoostFactorValue(skill, 1);
        }

        /// <summary>
        /// Value layout: slots 0 and 1 hold duration and range, then each boost area takes two
        /// slots, factor first and flat second. Area 0 reads its flat value from slot 3 and area 1
        /// from slot 5.
        /// </summary>
        private static float GetBoostFlatValue(Skill skill, int areaOfEffectIndex)
        {
            const int skillValuesCount = 2;
            const int areaOfEffectValuesCount = 2;
            return skill.GetFinalValue(skillValuesCount + areaOfEffectValuesCount * areaOfEffectIndex + 1);
        }
        
        /// <summary>
        /// The factor slot is 2 + 2 × index: slot 2 for movement and slot 4 for damage.
        /// </summary>
        private static float GetBoostFactorValue(Skill skill, int areaOfEffectIndex)
        {
            const int skillValuesCount = 2;
            const int areaOfEffectValuesCount = 2;
            return skill.GetFinalValue(skillValuesCount + areaOfEffectValuesCount * areaOfEffectIndex);
        }
    }
}
