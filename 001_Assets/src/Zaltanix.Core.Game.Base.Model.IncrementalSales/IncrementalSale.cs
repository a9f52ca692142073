namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSale : IIncrementalSale
    {
        public IncrementalSaleDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public string Prize
        {
            get { return Data.prize; }
        }

        public int Amount
        {
            get { return Data.amount; }
        }

        public string Resource
        {
            get { return Data.resource; }
        }

        public int BasePrice
        {
            get { return Data.base_price; }
        }

        public int Multiplier
        {
            get { return Data.multiplier; }
        }

        public int Limit
        {
            get { return Data.limit; }
        }

        public int TimesPurchased
        {
            get { return Data.times_purchased; }
        }

        public int EndTime
        {
            get { return Data.end_date; }
        }

        public void AssociateWith(IncrementalSaleDynamicModel data)
        {
            Data = data;
        }
    }
}
