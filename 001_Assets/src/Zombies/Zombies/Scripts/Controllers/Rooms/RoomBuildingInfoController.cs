/*
 * Pooled controller that pairs RoomModel with RoomBuildingInfoView and adds no behaviour.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Views.Rooms;

public class RoomBuildingInfoController : PooledController<RoomModel, RoomBuildingInfoView>
{
}
