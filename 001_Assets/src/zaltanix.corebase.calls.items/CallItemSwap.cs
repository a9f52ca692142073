using Newtonsoft.Json;

namespace zaltanix.corebase.calls.items
{
    public class CallItemSwap : CallItemsBase
    {
        public CallItemSwap()
        {
            command = "/Item/Swap";
        }

        [JsonIgnore]
        public string Inventory
        {
            set { AddParameter("inventory", value); }
        }

        [JsonIgnore]
        public int SlotA
        {
            set { AddParameter("slotA", value); }
        }

        [JsonIgnore]
        public int SlotB
        {
            set { AddParameter("slotB", value); }
        }
    }
}
