using Newtonsoft.Json;

namespace zaltanix.corebase.calls.items
{
    public class CallItemMove : CallItemsBase
    {
        public CallItemMove()
        {
            command = "/Item/Move";
        }

        [JsonIgnore]
        public string FromInventory
        {
            set { AddParameter("inventory", value); }
        }

        [JsonIgnore]
        public int FromSlot
        {
            set { AddParameter("slot", value); }
        }

        [JsonIgnore]
        public string ToInventory
        {
            set { AddParameter("toInventory", value); }
        }

        [JsonIgnore]
        public int ToSlot
        {
            set { AddParameter("toSlot", value); }
        }
    }
}
