/*
 * Shows a room only when its model is an InvisibleRoomModel; any other model returns without
 * calling base.Show.
 */
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms {
    public class InvisibleRoomView : RoomView {
        protected override void Show(RoomModel model) {
            if(!(model is InvisibleRoomModel)) {
                return;
            }
            
            base.Show(model);
        }
    }
}
