/*
 * Read-only per-level lookup over a leveling template. `Id` is copied from the template at
 * construction, so changing it later does not alter `Template.id`. Each getter indexes a template
 * array by zero-based level and substitutes a fallback value outside its range.
 */
using System;
using zaltanix.corebase;
using Newtonsoft.Json;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.Model.Levelings
{   
    public class LevelingProgress : Zaltanix.Frameworks.MVC.IModel
    {
        public LevelingProgress(LevelingProgressStaticModel template)
        {
            this.Id = template.id;
            this.Template = template;
        }

        public LevelingProgressStaticModel Template { get; private set; }

        public string Id { get; set; }

        public int Rarity { get { return Template.rarity; } }

        /// <summary>
        /// Returns `Int32.MaxValue` instead of 0 outside the table, so an out-of-range level reads
        /// as unreachable rather than free.
        /// </summary>
        public int GetExperienceRequired(int level)
        {
            if (level < 0)
            {
                return Int32.MaxValue;
            }

            if (level >= Template.experience_required.Length)
            {
                return Int32.MaxValue;
            }

            return Template.experience_required[level];
        }

        /// <summary>
        /// This getter and the three below return 0 for a negative level or a level past the
        /// array's end.
        /// </summary>
        public int GetHealthCapacity(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.health.Length)
            {
                return 0;
            }

            return Template.health[level];
        }

        public int GetPower(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.power.Length)
            {
                return 0;
            }

            return Template.power[level];
        }

        public float GetAttackSpeed(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.attack_speed.Length)
            {
                return 0;
            }

            return Template.attack_speed[level];
        }

        public float GetMovementSpeed(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            if (level >= Template.movement_speed.Length)
            {
                return 0;
            }

            return Template.movement_speed[level];
        }
    }
}
