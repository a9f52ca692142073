/*
 * Shows a room only when its model casts to Orchard, otherwise returning before base.Show; Unity
 * keeps a ResourcesCombinedProduction component on the same object.
 */
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms
{
    [RequireComponent(typeof(ResourcesCombinedProduction))]
    public class OrchardView : RoomView
    {
        protected override void Show(RoomModel model)
        {
            var orchardModel = model as Orchard;

            if (orchardModel == null)
            {
                return;
            }
            
            base.Show(model);
        }
    }
}
