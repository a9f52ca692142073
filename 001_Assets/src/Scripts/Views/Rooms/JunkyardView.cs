/*
 * Shows a room only when its model casts to Junkyard, otherwise returning before base.Show; Unity
 * keeps a ResourcesProduction component on the same object.
 */
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms
{
    [RequireComponent(typeof(ResourcesProduction))]
    public class JunkyardView : RoomView
    {
        protected override void Show(RoomModel model)
        {
            var junkyardModel = model as Junkyard;

            if (junkyardModel == null)
            {
                return;
            }
            
            base.Show(model);
        }
    }
}
