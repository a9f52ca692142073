using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace Zaltanix.Core.Game.Server.Calls.InApp.Sales
{
    public class CallPurchaseSale : CallBase
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public GachaPrizesModel[] prizes = new GachaPrizesModel[0];

        [JsonIgnore]
        public string SaleId
        {
            set { AddParameter("saleId", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Sales/Purchase";
        }
    }
}
