namespace zaltanix.corebase
{
    public class InGameStaticModel
    {
        public string id;
        public string resource;
        public int amount;
        public string result_resource;
        public int amount_result;
    }
}
