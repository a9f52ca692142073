/*
 * Saved per-instance improvement state; orientation is kept as an enum name string that
 * RoomImprovement parses.
 */
namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class RoomImprovementDynamicModel
  {
    public string id;
    public string templateId;
    public string roomId;
    public int x;
    public int y;
    public int level;
    public int index;
    public string orientation;
  }
}
