/*
 * Has no behaviour of its own and only passes its template to the Skill base, so it keeps the base
 * CreateActions, which returns null and makes Perform return false.
 */
using UnityEngine;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Skills.Values;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
namespace Zaltanix.Zombies.Model.Skills {
    public class MovementBoostSkill : Skill {
        public MovementBoostSkill (SkillStaticModel template) : base (template) {
        }
    }

}
