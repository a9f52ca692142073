using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.gachas
{
    public class CallGachaSpin : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public GachaPrizesModel[] prizes = new GachaPrizesModel[0];

        [JsonIgnore]
        public string SpinId
        {
            set { AddParameter("spinId", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Gacha/Spin";
        }
    }
}
