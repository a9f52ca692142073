namespace zaltanix.corebase
{
    public class InAppStaticModel
    {
        public string id;
        public string sku;
        public float pseudoprice;
        public bool show_in_shop;
        public string gacha;
        public string resource1;
        public int amount1;
        public string resource2;
        public int amount2;
        public string resource3;
        public int amount3;

        public int GetResourceAmount(int index)
        {
            switch (index)
            {
                case 0:
                    return amount1;
                case 1:
                    return amount2;
                case 2:
                    return amount3;
                default:
                    return 0;
            }
        }
    }
}
