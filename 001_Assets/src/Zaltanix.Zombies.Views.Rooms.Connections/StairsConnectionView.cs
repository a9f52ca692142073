/*
 * View bound to a StairsConnection model; it has a StairContainer field, but Show uses neither it
 * nor the model.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Connections;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms.Connections
{
    public class StairsConnectionView : View<StairsConnection>
    {
        public Transform StairContainer;

        protected override void Show(StairsConnection model)
        {

        }
    }
}
