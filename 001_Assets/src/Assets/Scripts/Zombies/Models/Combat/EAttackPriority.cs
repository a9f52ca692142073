namespace Zaltanix.Zombies.Model.Combat
{
    public enum EAttackPriority
    {
        ATTACK,
        MOVE
    }
}
