/*
 * Room type for the "fakeWarehouse" template id; both constructors only forward their arguments to
 * RoomModel.
 */
using Zaltanix.Core.Game.FileSystem;

namespace Zaltanix.Zombies.Model.Rooms
{
  public class FakeWarehouse : RoomModel
  {
    public FakeWarehouse(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
    {
    }

    public FakeWarehouse(FakeWarehouse r) : base(r)
    {
    }
  }
}
