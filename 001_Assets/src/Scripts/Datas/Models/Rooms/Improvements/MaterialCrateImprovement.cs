/*
 * Improvement subclass picked for the "materialCrate" id; it adds nothing and only forwards to
 * RoomImprovement's constructor.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class MaterialCrateImprovement : RoomImprovement
  {
    public MaterialCrateImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
