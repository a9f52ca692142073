/*
 * Serialized leveling table. `LevelingProgress` reads each array by zero-based level, using
 * `Int32.MaxValue` as the fallback for experience and 0 for the stats.
 */
using zaltanix.corebase;
using Newtonsoft.Json;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.Model.Levelings
{   
    public class LevelingProgressStaticModel : LevelingStaticModel
    {
        public string id;

        public int rarity;
        public int[] experience_required;
        
        public int[] health;
        public int[] power;
        public float[] attack_speed;
        public float[] movement_speed;
    }
}
