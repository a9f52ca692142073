/*
 * View bound to a DoorConnection model; its Show applies nothing from the model.
 */
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Views.Rooms.Connections
{
    public class DoorConnectionView : View<DoorConnection>
    {
        protected override void Show(DoorConnection model)
        {

        }
    }
}
