using Newtonsoft.Json;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    public class CallUpdateLink : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject] public CoreServerSettings serverSettings;

        [JsonIgnore]
        public string id
        {
            set { AddParameter("id", value); }
        }

        [JsonIgnore]
        public string idUser
        {
            set { AddParameter("id_user", value); }
        }

        [JsonIgnore]
        public string realName
        {
            set { AddParameter("realName", value); }
        }

        [JsonIgnore]
        public string socialNetwork
        {
            set { AddParameter("socialNetwork", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/UpdateLink";
        }
    }
}
