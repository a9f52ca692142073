/*
 * Room view that forwards a model to the base RoomView display only when it is a Supermarket.
 */
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class SupermarketView : RoomView
    {
        protected override void Show(RoomModel model)
        {
            if (!(model is Supermarket supermarketModel))
            {
                return;
            }

            base.Show(model);
        }
    }
}
