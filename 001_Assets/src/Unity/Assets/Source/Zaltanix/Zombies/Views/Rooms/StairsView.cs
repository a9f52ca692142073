/*
 * Room view that passes only Stairs models on to the base RoomView display, and holds a serialized
 * list of movement pivot transforms.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class StairsView : RoomView
    {
        public List<Transform> MovementPivots;

        protected override void Show(RoomModel model)
        {
            if (!(model is Stairs stairsModel))
            {
                return;
            }

            base.Show(model);
        }
    }
}
