/*
 * Adds zombies settings to the base configuration: squad size limits, PvP minimum level, battle
 * duration and feature switches.
 */
using zaltanix.core.asset;
using zaltanix.corebase;

namespace Zaltanix.Zombies.Model.Config
{
    public class ConfigurationStaticModel : zaltanix.corebase.ConfigurationStaticModel
    {
        public int[] max_squad_size;
        
        public int pvp_min_level;
        public int battle_duration;
        
        public bool enemy_search_parallel;
        public bool restart_on_sync_error;
        public bool enable_offerwall;
    }
}
