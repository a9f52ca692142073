namespace Zaltanix.Zombies.Utils.Behaviours
{
    public enum ERarity
    {
        Common,
        Rare,
        Epic,
        Legendary,
        Undead,
        Premium
    }
}
