using Newtonsoft.Json;
using UnityEngine;

namespace zaltanix.corebase
{
    public class BundleModel
    {
        public string name;
        public string hash;
        public string url;
        public uint crc;
        public int priority;

        [JsonIgnore]
        public string URL
        {
            get { return url; }
        }

        [JsonIgnore]
        public Hash128 HASH
        {
            get { return Hash128.Parse(hash); }
        }

        [JsonIgnore]
        public uint CRC
        {
            get { return crc; }
        }
    }
}
