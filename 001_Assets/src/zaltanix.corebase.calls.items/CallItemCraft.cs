using Newtonsoft.Json;

namespace zaltanix.corebase.calls.items
{
    public class CallItemCraft : CallItemsBase
    {
        public CallItemCraft()
        {
            command = "/Item/Craft";
        }

        [JsonIgnore]
        public string TemplateId
        {
            set { AddParameter("templateId", value); }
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
