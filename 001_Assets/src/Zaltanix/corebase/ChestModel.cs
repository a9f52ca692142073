namespace zaltanix.corebase
{
    public class ChestModel
    {
        public ChestStaticModel Template { get; private set; }

        public ChestDynamicModel Data { get; private set; }

        public void Init(ChestDynamicModel data, ChestStaticModel template)
        {
            Data = data;
            Template = template;
        }
    }
}
