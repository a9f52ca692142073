using Newtonsoft.Json;

namespace zaltanix.corebase.calls.items
{
    public class CallItemImprove : CallItemsBase
    {
        public CallItemImprove()
        {
            command = "/Item/Improve";
        }

        [JsonIgnore]
        public string ItemId
        {
            set { AddParameter("dynamicId", value); }
        }

        [JsonIgnore]
        public string Inventory
        {
            set { AddParameter("inventory", value); }
        }
    }
}
