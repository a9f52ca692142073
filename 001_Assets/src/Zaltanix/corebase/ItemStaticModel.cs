namespace zaltanix.corebase
{
    public class ItemStaticModel
    {
        public string id;
    }
}
