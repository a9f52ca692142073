/*
 * Template data shared by improvements of one kind. Each array is indexed by level and read
 * through RoomImprovement's clamping helpers; attack_type and position are parsed into enums
 * there.
 */
using Zaltanix.Core.Game.FileSystem;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class RoomImprovementStaticModel
  {
    public string id;
    public string type;
    public int[] room_level_required;
    public int[] build_cost;
    public string[] build_resource;
    public int[] production_boost;
    public int[] hp;
    public string[] damage_type;
    public int[] damage;
    public float[] attack_speed;
    public string position;

    public float[] range_sight;
    public float[] range_attack;

    public string name;
    /// <summary>
    /// Derived key: name "CANNON" gives "CANNON_DESC".
    /// </summary>
    public string description => name + "_DESC";
    public string portrait;

    public string attack_type;
  }
}
