/*
 * Serialized horde event template read by `HordeEventModel`. That model matches
 * `resource_cost_name` to `resource_cost_amount` by index. It also matches each `consumable_type`
 * entry to the consumable bonus template item at the same index. Dates are stored as ints, and
 * `levels` and the bonus arrays hold string ids.
 */
using Newtonsoft.Json;

namespace Zaltanix.Zombies.Model.HordeEvent
{
    public class HordeEventStaticModel
    {
        public string id;
        public string title; //Title key
        public int level_required;
        public int level_required_to_see;
        public string[] resource_cost_name;
        public int[] resource_cost_amount;
        public int start_date;
        public int days_countdown;
        public int end_date;
        public string[] static_bonus_items;
        public string[] consumable_bonus_items;
        public string[] consumable_type;
        public string[] levels;
        public string featured_character;
        public string regular_enemies_template;
        public string regular_enemies_view;
        public string boss_template;
        public string boss_view;
        public string spin;
        public bool test;
    }
}
