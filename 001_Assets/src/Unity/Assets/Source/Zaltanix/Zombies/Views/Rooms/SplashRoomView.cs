/*
 * Room view that calls the base RoomView display only when the model is a SplashRoom.
 */
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class SplashRoomView : RoomView
    {
        protected override void Show(RoomModel model)
        {
            if (!(model is SplashRoom))
            {
                return;
            }

            base.Show(model);
        }
    } 
}
