namespace zaltanix.corebase
{
    public class Item
    {
        public ItemStaticModel Template { get; private set; }

        public ItemDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public string TemplateId
        {
            get { return Data.templateId; }
        }

        public int Level
        {
            get { return Data.level; }
            set { Data.level = value; }
        }

        public int Quantity
        {
            get { return Data.quantity; }
            set { Data.quantity = value; }
        }

        public virtual void Init(ItemStaticModel template, ItemDynamicModel data)
        {
            Template = template;
            Data = data;
        }
    }
}
