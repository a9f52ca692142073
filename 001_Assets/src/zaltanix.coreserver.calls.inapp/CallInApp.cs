using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    public class CallInApp : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public int result;
        public GachaPrizesModel[] prizes = new GachaPrizesModel[0];

        [JsonIgnore]
        public string Sku
        {
            set { AddParameter("sku", value); }
        }

        [JsonIgnore]
        public string Receipt
        {
            set { AddParameter("receipt", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/InApp/Purchase";
        }
    }
}
