// Stand-in for the EnhancedScroller asset, in the form the game's modified copy has it (the asset is not available outside Unity): lays out the delegate's cells under its content, creating the visible ones through the cell controller's Show and giving back the others through its FreeView.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum
        {
            Vertical
        }

        #region Inspector
        public ScrollDirectionEnum scrollDirection;
        public RectOffset padding = new RectOffset();
        public bool snapping;
        #endregion

        public ScrollerScrolledDelegate scrollerScrolled;

        private readonly List<float> _offsets = new List<float>();
        private readonly List<float> _sizes = new List<float>();
        private readonly List<IEnhancedScrollerCellView> _activeCells = new List<IEnhancedScrollerCellView>();
        private MonoBehaviour _cellController;
        private ScrollRect _scrollRect;
        private RectTransform _container;
        private float _contentSize;
        private float _scrollPosition;
        private bool _needsSnap;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public float ScrollRectSize
        {
            get
            {
                RectTransform rectTransform = _scrollRect != null ? _scrollRect.GetComponent<RectTransform>() : GetComponent<RectTransform>();
                if (rectTransform == null)
                {
                    return 0f;
                }
                return IsVertical ? rectTransform.rect.height : rectTransform.rect.width;
            }
        }

        private bool IsVertical
        {
            get { return scrollDirection == ScrollDirectionEnum.Vertical; }
        }

        private float ScrollableSize
        {
            get { return Mathf.Max(0f, _contentSize - ScrollRectSize); }
        }

        public void SetCellController(MonoBehaviour cellController)
        {
            _cellController = cellController;
        }

        public IEnhancedScrollerCellView GetCellView(object model)
        {
            if (_cellController == null)
            {
                UnityEngine.Debug.LogError("EnhancedScroller: GetCellView called with no cell controller set");
                return null;
            }
            return Call(_cellController, "Show", model) as IEnhancedScrollerCellView;
        }

        public void ReloadData()
        {
            Setup();
            RecycleAll();
            _offsets.Clear();
            _sizes.Clear();
            int count = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            float offset = IsVertical ? padding.top : padding.left;
            for (int i = 0; i < count; i++)
            {
                float size = Delegate.GetCellViewSize(this, i);
                _offsets.Add(offset);
                _sizes.Add(size);
                offset += size;
            }
            _contentSize = offset + (IsVertical ? padding.bottom : padding.right);
            Vector2 size2D = _container.sizeDelta;
            _container.sizeDelta = IsVertical ? new Vector2(size2D.x, _contentSize) : new Vector2(_contentSize, size2D.y);
            _needsSnap = false;
            SetScrollPosition(0f, false);
        }

        public void ClearAll()
        {
            RecycleAll();
            _offsets.Clear();
            _sizes.Clear();
            _contentSize = 0f;
            _scrollPosition = 0f;
        }

        public int GetCellViewIndexAtPosition(float position)
        {
            if (_offsets.Count == 0)
            {
                return 0;
            }
            for (int i = 0; i < _offsets.Count; i++)
            {
                if (position < _offsets[i] + _sizes[i])
                {
                    return i;
                }
            }
            return _offsets.Count - 1;
        }

        private void LateUpdate()
        {
            if (_scrollRect != null && _offsets.Count > 0 && ScrollableSize > 0f)
            {
                float fromScrollRect = IsVertical
                    ? (1f - _scrollRect.verticalNormalizedPosition) * ScrollableSize
                    : _scrollRect.horizontalNormalizedPosition * ScrollableSize;
                if (Mathf.Abs(fromScrollRect - _scrollPosition) > 0.01f)
                {
                    SetScrollPosition(fromScrollRect, true);
                    _needsSnap = true;
                }
            }
            if (snapping && _needsSnap && _offsets.Count > 0)
            {
                _needsSnap = false;
                int index = GetCellViewIndexAtPosition(_scrollPosition + ScrollRectSize * 0.5f);
                SetScrollPosition(_offsets[index] + _sizes[index] * 0.5f - ScrollRectSize * 0.5f, true);
            }
        }

        private void Setup()
        {
            if (_container != null)
            {
                return;
            }
            _scrollRect = GetComponent<ScrollRect>();
            _container = _scrollRect != null ? _scrollRect.content : null;
            if (_container == null)
            {
                GameObject container = new GameObject("Container", typeof(RectTransform));
                container.transform.SetParent(transform, false);
                _container = container.GetComponent<RectTransform>();
                if (_scrollRect != null)
                {
                    _scrollRect.content = _container;
                }
            }
        }

        private void SetScrollPosition(float position, bool notify)
        {
            _scrollPosition = Mathf.Clamp(position, 0f, ScrollableSize);
            float normalized = ScrollableSize > 0f ? _scrollPosition / ScrollableSize : 0f;
            Vector2 value = IsVertical ? new Vector2(0f, 1f - normalized) : new Vector2(normalized, 0f);
            if (_scrollRect != null)
            {
                if (IsVertical)
                {
                    _scrollRect.verticalNormalizedPosition = value.y;
                }
                else
                {
                    _scrollRect.horizontalNormalizedPosition = value.x;
                }
            }
            _container.anchoredPosition = IsVertical ? new Vector2(_container.anchoredPosition.x, _scrollPosition) : new Vector2(-_scrollPosition, _container.anchoredPosition.y);
            RefreshVisibleCells();
            if (notify && scrollerScrolled != null)
            {
                scrollerScrolled(this, value, _scrollPosition);
            }
        }

        private void RefreshVisibleCells()
        {
            float start = _scrollPosition;
            float end = _scrollPosition + ScrollRectSize;
            foreach (IEnhancedScrollerCellView cell in _activeCells.ToArray())
            {
                if (cell.dataIndex >= _offsets.Count || !IsVisible(cell.dataIndex, start, end))
                {
                    Recycle(cell);
                }
            }
            for (int i = 0; i < _offsets.Count; i++)
            {
                if (!IsVisible(i, start, end) || _activeCells.Exists(c => c.dataIndex == i))
                {
                    continue;
                }
                IEnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                if (cell == null)
                {
                    continue;
                }
                cell.dataIndex = i;
                cell.cellIndex = i;
                cell.active = true;
                _activeCells.Add(cell);
                Place(cell, i);
            }
        }

        private bool IsVisible(int index, float start, float end)
        {
            return _offsets[index] < end && _offsets[index] + _sizes[index] > start;
        }

        private void Place(IEnhancedScrollerCellView cell, int index)
        {
            Component component = cell as Component;
            if (component == null)
            {
                return;
            }
            component.transform.SetParent(_container, false);
            component.gameObject.SetActive(true);
            RectTransform rectTransform = component.GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                return;
            }
            Vector2 size = rectTransform.sizeDelta;
            if (IsVertical)
            {
                rectTransform.anchoredPosition = new Vector2(padding.left, -_offsets[index]);
                rectTransform.sizeDelta = new Vector2(size.x, _sizes[index]);
            }
            else
            {
                rectTransform.anchoredPosition = new Vector2(_offsets[index], -padding.top);
                rectTransform.sizeDelta = new Vector2(_sizes[index], size.y);
            }
        }

        private void RecycleAll()
        {
            foreach (IEnhancedScrollerCellView cell in _activeCells.ToArray())
            {
                Recycle(cell);
            }
        }

        private void Recycle(IEnhancedScrollerCellView cell)
        {
            _activeCells.Remove(cell);
            cell.active = false;
            Component component = cell as Component;
            if (component == null)
            {
                return;
            }
            if (_cellController != null)
            {
                Call(_cellController, "FreeView", cell);
            }
            if (component != null && component.gameObject.activeSelf && component.transform.parent == _container)
            {
                component.gameObject.SetActive(false);
            }
        }

        private static object Call(object target, string methodName, object argument)
        {
            MethodInfo best = null;
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != methodName || method.ContainsGenericParameters || parameters.Length != 1 || !parameters[0].ParameterType.IsInstanceOfType(argument))
                {
                    continue;
                }
                if (best == null || best.GetParameters()[0].ParameterType.IsAssignableFrom(parameters[0].ParameterType))
                {
                    best = method;
                }
            }
            if (best == null)
            {
                UnityEngine.Debug.LogError("EnhancedScroller: " + target.GetType().Name + " has no " + methodName + " for a " + argument?.GetType().Name);
                return null;
            }
            try
            {
                return best.Invoke(target, new[] {argument});
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                return null;
            }
        }
    }
}
