using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace zaltanix.coreserver.calls.gachas
{
    public class GachaPrizesModel
    {
        [JsonProperty("type"), JsonConverter(typeof(StringEnumConverter))]
        public GachaType Type;
        public string json;
        public int value;
        public int previous_value;
        public bool is_new;
        public int character_previous_level;
        public string[] characters_created;
        public string[] items_created;
    }
}
