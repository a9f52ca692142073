using Zaltanix.Zombies.Gameplay.Stats;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IStatRelated
    {
        float GetStat(CharacterStats.EStat stat, int level);
    }
}
