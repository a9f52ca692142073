/*
 * Pooled controller for sector views. It hands each newly provided view the injected
 * ConnectionController and keeps track of the one sector currently highlighted.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Rooms.Sectors
{
    public class SectorController : PooledController<Sector, SectorView>
    {
        [Inject] protected ConnectionController ConnectionController;

        private SectorView _highlightedSector;

        protected override SectorView ProvideView()
        {
            SectorView view = base.ProvideView();
            view.ConnectionController = ConnectionController;
            return view;
        }

        public void Highlight(string id, bool toggle)
        {
            if (_highlightedSector != null)
            {
                _highlightedSector.ToggleHighlight(false);
            }

            // Switching a sector on records its view, and switching it off forgets it. An unknown
            // id leaves the old highlight switched off but still recorded.
            SectorView view = Find(viewModel => viewModel.Id == id);

            if (view != null)
            {
                view.ToggleHighlight(toggle);

                if (toggle)
                {
                    _highlightedSector = view;
                }
                else
                {
                    _highlightedSector = null;
                }
            }
        }
    }
}
