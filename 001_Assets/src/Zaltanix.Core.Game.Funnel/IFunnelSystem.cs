namespace Zaltanix.Core.Game.Funnel
{
    public interface IFunnelSystem
    {
        bool HasFunnel { get; }

        string FunnelId { get; }
    }
}
