namespace Zaltanix.Zombies.Gameplay.Stats
{
    public interface IStats<TStat>
    {
    }
}
