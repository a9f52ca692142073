/*
 * Improvement subclass created for the "cannon" id; it only forwards its arguments to
 * RoomImprovement.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class CannonImprovement : RoomImprovement
  {
    public CannonImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
