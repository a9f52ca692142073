using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    public abstract class CallUserSession : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        [JsonProperty] public string session { get; private set; }

        [JsonProperty] public string message { get; private set; }

        [JsonIgnore]
        public string device
        {
            set { AddParameter("device", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("version", UnityEngine.Application.version);
        }

        protected override void OnTerminatedOk()
        {
            base.OnTerminatedOk();
            serverSettings.session = session;
        }
    }
}
