namespace zaltanix.corebase
{
    public class ChestDynamicModel
    {
        public string id;
        public string templateId;
    }
}
