/*
 * Improvement subclass that RoomImprovementFactory picks for the "flame_thrower" id; it only
 * forwards to RoomImprovement's constructor.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class FlameThrowerImprovement : RoomImprovement
  {
    public FlameThrowerImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
