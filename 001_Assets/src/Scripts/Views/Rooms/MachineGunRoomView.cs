/*
 * Shows a room only for a MachineGunRoom model; any other model returns without reaching
 * base.Show.
 */
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms {
    public class MachineGunRoomView : RoomView {
        protected override void Show(RoomModel model) {
            if(!(model is MachineGunRoom)) {
                return;
            }
            
            base.Show(model);
        }
    }
}
