/*
 * Serialized wave data: one enemy level per entry on each side, plus a boss level that
 * `HordeEventWaveModel` treats as "no boss" unless it is positive.
 */
namespace Zaltanix.Zombies.Model.HordeEvent
{
    public class HordeEventWaveStaticModel
    {
        public string id;
        public int[] left_enemies_levels;
        public int[] right_enemies_levels;
        public int boss_level;
    }
}
