/*
 * Turns a FactionView into an EnhancedScroller cell by adding the bookkeeping properties the
 * scroller sets on each cell.
 */
using EnhancedUI.EnhancedScroller;

namespace Zaltanix.Zombies.Views.Factions
{
    public class FactionCellView : FactionView, IEnhancedScrollerCellView
    {
        public bool active { get; set; }

        public string cellIdentifier { get; set; }

        public int cellIndex { get; set; }

        public int dataIndex { get; set; }
    }
}
