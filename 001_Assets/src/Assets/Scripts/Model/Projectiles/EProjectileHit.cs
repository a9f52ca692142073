namespace Zaltanix.Zombies.Model.Projectiles
{
    public enum EProjectileHit
    {
        POINT,
        AREA
    }
}
