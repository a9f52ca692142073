namespace Zaltanix.Frameworks.CombatLog.Systems
{
    public enum ETypeFilter
    {
        ALL,
        ATTACK,
        DEFENSE
    }
}
