// Stand-in for the EnhancedScroller asset's interfaces, in the form the game's modified copy has them (the asset is not available outside Unity).
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public interface IEnhancedScrollerCellView
    {
        bool active { get; set; }

        int cellIndex { get; set; }

        int dataIndex { get; set; }
    }

    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);
}
