/*
 * Room view that forwards a model to the base RoomView display only when it is a Warehouse.
 */
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class WarehouseView : RoomView
    {
        protected override void Show(RoomModel model)
        {
            if (!(model is Warehouse warehouseModel))
            {
                return;
            }

            base.Show(model);
        }
    }
}
