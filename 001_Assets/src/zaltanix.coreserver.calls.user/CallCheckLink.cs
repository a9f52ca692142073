using Newtonsoft.Json;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    public class CallCheckLink : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;

        [JsonProperty] public UserModel linkedUser;

        [JsonIgnore]
        public string id
        {
            set { AddParameter("id", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/CheckLink";
        }
    }
}
