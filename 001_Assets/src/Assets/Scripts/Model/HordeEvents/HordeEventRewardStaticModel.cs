/*
 * Serialized template for one reward tier of a horde event. It holds a `min_points`/`max_points`
 * range, a `position`, a gacha and its texture, a `color`, and item, rarity and resource id
 * arrays, each next to an `_amount` int array.
 */
using Newtonsoft.Json;

namespace Zaltanix.Zombies.Model.HordeEvent
{
    public class HordeEventRewardStaticModel
    {
        public string id;
        public string event_id;
        public int min_points;
        public int max_points;
        public int position;
        public string gacha;
        public string gacha_texture;
        public string[] fixed_items;
        public int[] fixed_items_amount;
        public string[] random_items_rarity;
        public int[] random_items_amount;
        public string[] resources;
        public int[] resources_amount;
        public string color;
    }
}
