using Action = BehaviorDesigner.Runtime.Tasks.Action;
using UnityEngine;
using Zaltanix.Zombies.Views.Weapons;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    /// <summary>
    /// Configures the owner's child radio from skill values and turns it on. Without a RadioView,
    /// nothing happens.
    /// </summary>
    public class TurnOnRadioAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        private Skill _skill;

        private RadioView _radioView;

        public override void OnStart()
        {
            _skill = OwnerEntity.Value.Skill;
            _radioView = OwnerEntity.Value.GetComponentInChildren<RadioView>();

            if (_radioView != null)
            {
                SetupRadio(_radioView, _skill);
                _radioView.TurnOn();
            }

            base.OnStart();
        }

        /// <summary>
        /// Skill value 0 is the music duration and value 1 is the range. From index 2 on, each
        /// boost area has a factor and flat pair.
        /// </summary>
        private void SetupRadio(RadioView radio, Skill skill)
        {
            radio.MusicDuration = skill.GetFinalValue(0);
            radio.Range = skill.GetFinalValue(1);

            // Every boost area on the radio reads its own pair, so the skill needs two values per
            // area.
            for (int i = 0; i < radio.BoostAreasOfEffect.Length; i++)
            {
                BoostAreaOfEffect boostAoe = radio.BoostAreasOfEffect[i];

                boostAoe.boostFlat = GetBoostFlatValue(skill, i);
                boostAoe.boostFactor = GetBoostFactorValue(skill, i);
            }
        }

        /// <summary>
        /// Area 0 reads value 3 and area 1 reads value 5.
        /// </summary>
        private static float GetBoostFlatValue(Skill skill, int areaOfEffectIndex)
        {
            //we have 2 values for each area of effect
            //so the area of effect index will skip 2 values
            //then add another 2 for each of the boosts
            //then add 1 so it skips factor and gets the flat value

            int areaOfEffectIndexOffset = 2; //skipping the duration and the radio range
            int boostOffset = 2; //skipping the factor and the flat value for the other aoes
            int findFlatValueOffset = 1; //getting only the flat value 

            return skill.GetFinalValue(areaOfEffectIndexOffset 
                + (boostOffset * areaOfEffectIndex) 
                + findFlatValueOffset);
        }

        /// <summary>
        /// Area 0 reads value 2 and area 1 reads value 4.
        /// </summary>
        private static float GetBoostFactorValue(Skill skill, int areaOfEffectIndex)
        {
            //we have 2 values for each area of effect
            //so the area of effect index will skip 2 values
            //then add another 2 for each of the boosts
            //then add 0 so it skips the flat value and gets the factor value

            int areaOfEffectIndexOffset = 2; //skipping the duration and the radio range
            int boostOffset = 2; //skipping the factor and the flat value for the other aoes
            int findFactorValueOffset = 0; //getting only the factor value 

            return skill.GetFinalValue(areaOfEffectIndexOffset 
                + (boostOffset * areaOfEffectIndex) 
                + findFactorValueOffset);
        }
    }
}
