using Newtonsoft.Json;

namespace zaltanix.core.model.character
{
    public class CharacterStaticModel
    {
        public string id;
        public string name;
        public string description;
        public string game_tip;
        public int rarity;
        public string exp_curve;
        public string evolution_target;

        [JsonProperty("hp")] public int[] HP;
        [JsonProperty("damage")] public int[] Damage;
        [JsonProperty("damage_type")] public string[] DamageType;
        [JsonProperty("attack_duration")] public float[] AttackDuration;
        [JsonProperty("experience_required")] public int[] ExperienceRequired;
        [JsonProperty("evolution_amount")] public int[] EvolutionAmount;
        [JsonProperty("evolution_resources")] public string[] EvolutionResources;
        [JsonProperty("evolution_quantity")] public int[] EvolutionQuantity;
    }
}
