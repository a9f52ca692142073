namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSaleDynamicModel
    {
        public string id;
        public string prize;
        public int amount;
        public string resource;
        public int base_price;
        public int multiplier;
        public int limit;
        public int times_purchased;
        public int end_date;
    }
}
