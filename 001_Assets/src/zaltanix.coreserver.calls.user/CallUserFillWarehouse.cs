using Newtonsoft.Json;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    public class CallUserFillWarehouse : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject] public CoreServerSettings serverSettings;

        [JsonIgnore]
        public string resource
        {
            set { AddParameter("resource", value); }
        }

        [JsonIgnore]
        public float percentage
        {
            set { AddParameter("percentage", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/FillWarehouse";
        }
    }
}
