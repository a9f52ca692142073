using zaltanix.corebase;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public interface ISale
    {
        string Id { get; }
        string InAppId { get; }
        InAppStaticModel InApp { get; set; }
        int StartTime { get; }
        int EndTime { get; }

        void AssociateWith(SaleDynamicModel data);
    }
}
