namespace zaltanix.inapp
{
    public class NativeInApp
    {
        public string sku;
        public string price;
        public float priceValue;
        public string currencySymbol;
    }
}
