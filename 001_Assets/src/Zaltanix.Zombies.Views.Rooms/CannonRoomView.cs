/*
 * Room view that displays only CannonRoom models; any other RoomModel makes Show return before the
 * base RoomView display runs.
 */
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class CannonRoomView : RoomView
    {
        protected override void Show(RoomModel model)
        {
            CannonRoom cannon = model as CannonRoom;
            if (cannon == null)
                return;

            base.Show(model);
        }
    }
}
