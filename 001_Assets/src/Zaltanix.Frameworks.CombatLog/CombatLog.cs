namespace Zaltanix.Frameworks.CombatLog
{
    public static class CombatLog
    {
    }
}
