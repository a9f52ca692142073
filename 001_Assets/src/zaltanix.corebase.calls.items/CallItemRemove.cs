using Newtonsoft.Json;

namespace zaltanix.corebase.calls.items
{
    public class CallItemRemove : CallItemsBase
    {
        public CallItemRemove()
        {
            command = "/Item/Remove";
        }

        [JsonIgnore]
        public string Inventory
        {
            set { AddParameter("inventory", value); }
        }

        [JsonIgnore]
        public int Slot
        {
            set { AddParameter("slot", value); }
        }

        [JsonIgnore]
        public int Quantity
        {
            set { AddParameter("quantity", value); }
        }
    }
}
