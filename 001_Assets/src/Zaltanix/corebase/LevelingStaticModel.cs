using Newtonsoft.Json;

namespace zaltanix.corebase
{
    public class LevelingStaticModel
    {
        [JsonProperty("curve")] public float[] Curve;
    }
}
