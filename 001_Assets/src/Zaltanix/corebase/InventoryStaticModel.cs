namespace zaltanix.corebase
{
    public class InventoryStaticModel
    {
        public string id;
        public int size;
    }
}
