/*
 * JSON-mapped item template that extends the base static model. `JsonProperty` maps each
 * snake_case key to a field. The array fields are indexed by zero-based level as `Item` reads
 * them.
 */
using zaltanix.corebase;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Utils.Behaviours;
using Newtonsoft.Json;

namespace Zaltanix.Zombies.Model.Items
{
    public class ItemStaticModel : zaltanix.corebase.ItemStaticModel
    {
        [JsonProperty("base_item")]
        public string BaseItem;

        [JsonProperty("rarity")]
        public ERarity Rarity;

        [JsonProperty("fragment_character")]
        public string FragmentCharacter;

        [JsonProperty("fragment_item")]
        public string FragmentItem;

        [JsonProperty("levelup_item")]
        public string LevelUpItem;

        /// <summary>
        /// `Item` sums entries after the starting level up to the target level. So entry i is the
        /// cost of reaching level i, and entry 0 is never charged.
        /// </summary>
        [JsonProperty("levelup_item_amount")]
        public int[] LevelUpItemAmount;

        [JsonProperty("levelup_resource")]
        public string[] LevelUpResource;

        [JsonProperty("levelup_resource_amount")]
        public int[] LevelUpResourceAmount;

        [JsonProperty("damage_type")]
        public string[] DamageType;

        /// <summary>
        /// One value per level. The stat arrays may differ in length, because `Item` returns 0
        /// beyond each array's end.
        /// </summary>
        [JsonProperty("hp")]
        public int[] HealthPoints;

        [JsonProperty("damage")]
        public int[] Damage;

        [JsonProperty("attack_speed")]
        public float[] AttackSpeed;

        [JsonProperty("movement_speed")]
        public float[] MovementSpeed;

        [JsonProperty("production")]
        public float[] Production;

        [JsonProperty("ability_power")]
        public int[] AbilityPower;

        [JsonProperty("attack_range")]
        public float[] AttackRange;

        [JsonProperty("sight_range")]
        public float[] SightRange;
    }
}
