/*
 * Improvement subclass that RoomImprovementFactory picks for the "fakeCrate" id; it only forwards
 * to RoomImprovement's constructor.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class FakeCrateImprovement : RoomImprovement
  {
    public FakeCrateImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
