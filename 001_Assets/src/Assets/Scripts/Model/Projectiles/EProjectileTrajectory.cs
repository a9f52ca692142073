namespace Zaltanix.Zombies.Model.Projectiles
{
    public enum EProjectileTrajectory
    {
        LINEAR,
        PARABOLIC
    }
}
