/*
 * View bound to a WallConnection model; its Show applies nothing from the model.
 */
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Views.Rooms.Connections
{
    public class WallConnectionView : View<WallConnection>
    {
        protected override void Show(WallConnection model)
        {

        }
    }
}
