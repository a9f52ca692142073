/*
 * Makes a UI element follow the pointer while it is dragged and reports clicks and drag phases to
 * the public callbacks. Start caches the parent canvas, its RectTransform and its camera, which
 * OnDrag needs to convert screen positions, so dragging depends on Start having run. The start and
 * end world positions of each drag are recorded so listeners can compare them or restore the
 * element.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Zaltanix.Zombies.Utils;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class DraggableWidget : EventTrigger
    {
        public Vector3 OriginalPosition { get; private set; }
        public Vector3 FinalPosition { get; private set; }

        /// <summary>
        /// Each callback is optional; a null one is simply skipped.
        /// </summary>
        public Action<PointerEventData> OnDragStart;
        public Action<PointerEventData> OnDragged;
        public Action<PointerEventData> OnDragEnd;
        public Action<PointerEventData> OnClick;

        private Canvas _canvas;
        private RectTransform _canvasRectTransform;
        private Camera _camera;

        private void Start()
        {
            _canvas = GetComponentInParent<Canvas>();
            _canvasRectTransform = _canvas.rectTransform();
            // This camera is handed to the screen-to-canvas conversion in OnDrag.
            _camera = _canvas.worldCamera;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
            {
                OnClick(eventData);
            }
        }

        public override void OnBeginDrag(PointerEventData data)
        {
            // Captured before OnDragStart runs, so listeners already see the position the drag
            // began from.
            OriginalPosition = transform.position;

            if (OnDragStart != null)
            {
                OnDragStart(data);
            }
        }

        public override void OnDrag(PointerEventData data)
        {
            Vector2 localPoint;

            // The pointer's screen position is mapped into the canvas's local space using the
            // canvas camera, then back to world space. This puts the widget under the pointer
            // whatever the canvas scale.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRectTransform, data.position, _camera,
                out localPoint);
            Vector3 worldPoint = _canvas.transform.TransformPoint(localPoint);

            // Setting the world position means the parent's layout offsets do not need to be
            // worked out.
            transform.position = worldPoint;

            if (OnDragged != null)
            {
                OnDragged(data);
            }
        }

        public override void OnEndDrag(PointerEventData data)
        {
            // Recorded before OnDragEnd, so listeners can read where the element was dropped.
            FinalPosition = transform.position;

            if (OnDragEnd != null)
            {
                OnDragEnd(data);
            }
        }
    }
}
