/*
 * Displays a Connection model by passing it to one of four sub-controllers chosen by the model's
 * runtime type. On each Show, the matching sub-view is fetched from its controller under this
 * transform and refreshed. Sub-views left from an earlier model of another type are returned
 * through FreeView and cleared.
 */
using Zaltanix.Zombies.Controllers.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms.Connections
{
    public class ConnectionView : View<Connection>
    {
        /// <summary>
        /// Hidden from the Inspector; each controller serves one Connection subtype, and Show
        /// dereferences whichever branch applies.
        /// </summary>
        [HideInInspector] public OpenConnectionController OpenConnectionController;
        [HideInInspector] public DoorConnectionController DoorConnectionController;
        [HideInInspector] public WallConnectionController WallConnectionController;
        [HideInInspector] public StairsConnectionController StairsConnectionController;

        /// <summary>
        /// Each field holds the sub-view last shown for its type, or null once freed.
        /// </summary>
        private OpenConnectionView _openView;
        private DoorConnectionView _doorView;
        private WallConnectionView _wallView;
        private StairsConnectionView _stairsView;

        protected override void Show(Connection model)
        {
            // The four checks are separate ifs, so every other type's leftover view is still
            // released.
            if (model is OpenConnection)
            {
                _openView = OpenConnectionController.Show(model as OpenConnection, transform);
                _openView.UpdateView(model as OpenConnection);
            }
            else if (_openView)
            {
                OpenConnectionController.FreeView(_openView);
                _openView = null;
            }

            if (model is DoorConnection)
            {
                _doorView = DoorConnectionController.Show(model as DoorConnection, transform);
                _doorView.UpdateView(model as DoorConnection);
            }
            else if (_doorView)
            {
                DoorConnectionController.FreeView(_doorView);
                _doorView = null;
            }

            if (model is WallConnection)
            {
                _wallView = WallConnectionController.Show(model as WallConnection, transform);
                _wallView.UpdateView(model as WallConnection);
            }
            else if (_wallView)
            {
                WallConnectionController.FreeView(_wallView);
                _wallView = null;
            }

            if (model is StairsConnection)
            {
                _stairsView = StairsConnectionController.Show(model as StairsConnection, transform);
                _stairsView.UpdateView(model as StairsConnection);
            }
            else if (_stairsView)
            {
                StairsConnectionController.FreeView(_stairsView);
                _stairsView = null;
            }
        }
    }
}
