using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.corebase.user
{
    public class UserModel : IModel
    {
        private const string EloResource = "elo";

        public class SocialNetworkData
        {
            public string id;
            public string social_network;
        }

        protected Dictionary<string, ReactiveProperty<int>> _resources = new Dictionary<string, ReactiveProperty<int>>();

        public string id_user;
        public ReactiveProperty<string> nick = new ReactiveProperty<string>();
        public int arena_rank;
        public string clanId;
        public string clanName;
        public Dictionary<string, string> clanVisuals;
        public bool isTutorialRunning;
        public string currentTutorialId;
        public Dictionary<string, SocialNetworkData> social_network_data = new Dictionary<string, SocialNetworkData>();

        [JsonIgnore]
        public string Id
        {
            get { return id_user; }
        }

        [JsonIgnore]
        public ReactiveProperty<int> elo
        {
            get { return GetResource(EloResource); }
        }

        [JsonIgnore]
        public bool IsUserModelLinked
        {
            get { return social_network_data != null && social_network_data.Count > 0; }
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ReactiveProperty<int>> resources
        {
            get { return _resources; }
            set
            {
                foreach (KeyValuePair<string, ReactiveProperty<int>> pair in value)
                {
                    ReactiveProperty<int> resource;
                    if (_resources.TryGetValue(pair.Key, out resource))
                    {
                        resource.Value = pair.Value.Value;
                    }
                    else
                    {
                        _resources.Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        internal ReactiveProperty<int> GetResource(string resourceId)
        {
            ReactiveProperty<int> resource;
            if (!_resources.TryGetValue(resourceId, out resource))
            {
                resource = new ReactiveProperty<int>();
                _resources.Add(resourceId, resource);
            }
            return resource;
        }
    }
}
