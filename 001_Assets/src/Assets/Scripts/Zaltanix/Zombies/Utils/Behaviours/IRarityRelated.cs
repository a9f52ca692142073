namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IRarityRelated
    {
        ERarity Rarity { get; }
    }
}
