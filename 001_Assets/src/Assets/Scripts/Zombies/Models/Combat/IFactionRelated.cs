namespace Zaltanix.Zombies.Model.Combat
{
    public interface IFactionRelated
    {
        Faction Faction { get; }
    }
}
