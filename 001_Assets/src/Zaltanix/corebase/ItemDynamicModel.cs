namespace zaltanix.corebase
{
    public class ItemDynamicModel
    {
        public string id;
        public string templateId;
        public int level;
        public int quantity;
    }
}
