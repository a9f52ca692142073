/*
 * Improvement subclass created for the "trap" id; it only forwards its arguments to
 * RoomImprovement.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class TrapImprovement : RoomImprovement
  {
    public TrapImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
