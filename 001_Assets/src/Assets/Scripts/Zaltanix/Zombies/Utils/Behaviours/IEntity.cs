using Zaltanix.Zombies.Model.Combat;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IEntity : IFactionRelated
    {
        int Level { get; }
        float HealthPoints { get; set; }
        float HealthPointsCapacity { get; }
    }
}
