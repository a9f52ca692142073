/*
 * Holds one skill number that is either used as-is or scaled by a stat of the character it is tied
 * to. FinalValue reads the stat totals of Source, which AssociateTo sets.
 */
using Zaltanix.Zombies.Gameplay.Stats;

namespace Zaltanix.Zombies.Model.Skills.Values
{
    public class Value
    {
        public enum EType
        {
            Flat,

            DamageFactor,
            HealthFactor,
            AttackSpeedFactor,
            MovementSpeedFactor,
            AbilityPowerFactor
        }

        public Value(EType type, float value)
        {
            Type = type;
            // For Flat this raw number is the final value; for every other type it is the
            // multiplier applied to a stat total.
            Factor = value;
        }

        public EType Type { get; private set; }
        public float Factor { get; private set; }
        /// <summary>
        /// Worked out again on each read, so it follows the current stat totals. For example,
        /// DamageFactor with Factor 0.5 and a Damage total of 40 gives 20.
        /// </summary>
        public float FinalValue
        {
            get
            {
                switch (Type)
                {
                    case EType.Flat:
                        return Factor;
                    case EType.AttackSpeedFactor:
                        return Source.GetStatTotal(CharacterStats.EStat.AttackSpeed) * Factor;
                    case EType.HealthFactor:
                        return Source.GetStatTotal(CharacterStats.EStat.Health) * Factor;
                    case EType.MovementSpeedFactor:
                        return Source.GetStatTotal(CharacterStats.EStat.MovementSpeed) * Factor;
                    case EType.DamageFactor:
                        return Source.GetStatTotal(CharacterStats.EStat.Damage) * Factor;
                    case EType.AbilityPowerFactor:
                        return Source.GetStatTotal(CharacterStats.EStat.AbilityPower) * Factor;
                    // Any enum value not listed above gives 0.
                    default:
                        return 0;
                }
            }
        }

        public CharacterStats Source { get; private set; }

        /// <summary>
        /// Needs to be called before FinalValue is read for any non-Flat type, because those cases
        /// read Source.
        /// </summary>
        public void AssociateTo(CharacterStats source)
        {
            Source = source;
        }
    }
}
