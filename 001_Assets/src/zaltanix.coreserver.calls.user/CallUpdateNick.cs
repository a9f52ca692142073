using Newtonsoft.Json;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    public class CallUpdateNick : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject] public CoreServerSettings serverSettings;

        [JsonIgnore]
        public string nick
        {
            set { AddParameter("nick", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/UpdateNick";
        }
    }
}
