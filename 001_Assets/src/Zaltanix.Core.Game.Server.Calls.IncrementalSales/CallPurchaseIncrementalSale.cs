using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Core.Game.Server.Calls.IncrementalSales
{
    public class CallPurchaseIncrementalSale : CallBase
    {
        public class Factory : CallCreator<CallPurchaseIncrementalSale>
        {
        }

        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public Dictionary<string, string> items_created;
        public Dictionary<string, string> characters_created;

        [JsonIgnore]
        public string incrementalSaleId
        {
            set { AddParameter("incrementalSaleId", value); }
        }

        [JsonIgnore]
        public int itemsBought
        {
            set { AddParameter("itemsBought", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/IncrementalSales/Purchase";
        }
    }
}
