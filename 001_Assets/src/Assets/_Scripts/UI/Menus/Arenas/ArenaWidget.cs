/*
 * Widget whose initialize and clean steps are empty, so it adds no setup or teardown beyond the
 * base widget.
 */
using Zaltanix.Zombies.UI.Widgets;
using UnityEngine;
using UnityEngine.UI;
using Widget = Zaltanix.Zombies.UI.Widgets.Widget;

namespace Zaltanix.Zombies.UI.Menus.Arenas
{
    public class ArenaWidget : Widget
    {
        protected override void InitializeWidget ()
        {
        }

        protected override void CleanWidget ()
        {
        }
    }
}
