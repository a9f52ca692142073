namespace Zaltanix.Zombies.Model.Obstacles
{
    public enum EObstacleType
    {
        Door
    }
}
