namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public interface IIncrementalSale
    {
        IncrementalSaleDynamicModel Data { get; }
        string Id { get; }
        string Prize { get; }
        int Amount { get; }
        string Resource { get; }
        int BasePrice { get; }
        int Multiplier { get; }
        int Limit { get; }
        int TimesPurchased { get; }
        int EndTime { get; }

        void AssociateWith(IncrementalSaleDynamicModel data);
    }
}
