/*
 * View bound to an OpenConnection model; its Show applies nothing from the model.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Connections;

namespace Zaltanix.Zombies.Views.Rooms.Connections
{
    public class OpenConnectionView : View<OpenConnection>
    {
        protected override void Show(OpenConnection model)
        {

        }
    }
}
