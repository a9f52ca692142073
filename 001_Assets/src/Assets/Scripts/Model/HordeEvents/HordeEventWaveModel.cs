/*
 * Wraps one wave template and exposes the enemy levels for each side and the boss settings. At
 * construction both level arrays are copied into lists, so later changes to the template's arrays
 * don't reach `LeftEnemiesLevels` or `RightEnemiesLevels`. A null array makes the `List`
 * constructor throw.
 */
using System.Collections.Generic;
using Zenject;

namespace Zaltanix.Zombies.Model.HordeEvent
{
    public class HordeEventWaveModel : Zaltanix.Frameworks.MVC.IModel
    {
        public HordeEventWaveModel(HordeEventWaveStaticModel template)
        {                               
            Template = template;          
            this.LeftEnemiesLevels = new System.Collections.Generic.List<int>(template.left_enemies_levels);
            this.RightEnemiesLevels = new System.Collections.Generic.List<int>(template.right_enemies_levels);            
        }

        public HordeEventWaveStaticModel Template { get; private set; }      

        /// <summary>
        /// The setter discards its value, so the id always comes from the template.
        /// </summary>
        public string Id { get { return Template.id; } set { } }
        public IEnumerable<int> LeftEnemiesLevels { get; private set; }
        public IEnumerable<int> RightEnemiesLevels { get; private set; }
        /// <summary>
        /// Only a positive `boss_level` counts as a boss, so 0 or a negative value means the wave
        /// has none.
        /// </summary>
        public bool HasBoss { get { return Template.boss_level > 0; } }
        public int BossLevel { get { return Template.boss_level; } }

        /// <summary>
        /// Zenject factory that builds a wave model from its static template.
        /// </summary>
        public class Factory : Factory<HordeEventWaveStaticModel, HordeEventWaveModel>
        {

        }
    }
}
