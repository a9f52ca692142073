namespace zaltanix.corebase
{
    public class InventoryDynamicModel
    {
        public string id;
        public string templateId;
        public InventorySlot[] slots = new InventorySlot[0];
    }

    public class InventorySlot
    {
        public string itemId;
    }
}
