/*
 * Improvement subclass picked for the "grenade_launcher" id; it adds nothing and only forwards to
 * RoomImprovement's constructor.
 */
using Zaltanix.Zombies.Model.Combat;
using UniRx;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class GrenadeLauncherImprovement : RoomImprovement
  {
    public GrenadeLauncherImprovement(RoomImprovementStaticModel template, RoomImprovementDynamicModel data) : base(template, data)
    {
    }
  }
}
