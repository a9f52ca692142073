namespace Zaltanix.Core.Game.AssetsProviders
{
    public enum CleanType
    {
        None,
        NEVER
    }
}
