namespace zaltanix.resources
{
    public class ResourceStaticModel
    {
        public string id;
        public bool premium;
        public bool is_worker;
        public int min_warehouse_capacity;
        public float premium_conversion;
    }
}
