namespace Zaltanix.Frameworks.CombatLog.Systems
{
    public enum EVictoryFilter
    {
        ALL,
        VICTORY,
        DEFEAT
    }
}
