namespace Zaltanix.Zombies.Gameplay.StatusEffects
{
    public enum EStatusEffect
    {
        ReducedMovement,
        Stunned
    }
}
