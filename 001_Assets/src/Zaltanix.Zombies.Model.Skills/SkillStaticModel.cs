/*
 * Template data for a skill. Skill's constructor parses its string fields into enums and pairs
 * values_type with values by index.
 */
using UnityEngine;
using Zaltanix.Frameworks.MVC;
namespace Zaltanix.Zombies.Model.Skills
{
    public class SkillStaticModel
    {
        public string id;

        public string type;

        public bool interruptable;

        public string target_type;

        public string target_filter;

        public string target_focus;

        public string range;

        public float cooldown;

        public string[] values_type;

        public float[] values;
    }
}
