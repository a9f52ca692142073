/*
 * Improvement subclass picked for the "machinegun" id; it adds nothing and only forwards to
 * RoomImprovement's constructor.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class MachinegunImprovement : RoomImprovement
  {
    public MachinegunImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
