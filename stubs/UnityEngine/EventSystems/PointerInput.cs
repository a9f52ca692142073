// Stand-in for Unity's pointer input module, driven by the host: clicks, drags and hovers delivered to objects (the Unity engine is not available outside Unity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        private static readonly List<GameObject> _hovered = new List<GameObject>();
        private static GameObject _pointerEnter;

        public static bool Click(GameObject target)
        {
            return Click(target, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
        }

        public static bool Click(GameObject target, Vector2 position)
        {
            if (target == null)
            {
                return false;
            }
            PointerEventData eventData = NewEventData(position);
            eventData.clickCount = 1;
            bool handled = MoveTo(target, eventData);
            GameObject press = Press(target, eventData, ref handled);
            handled |= Execute<IPointerUpHandler>(press, h => h.OnPointerUp(eventData));
            if (press != null && press == FindHandler<IPointerClickHandler>(target))
            {
                handled |= Execute<IPointerClickHandler>(press, h => h.OnPointerClick(eventData));
            }
            return handled;
        }

        public static bool Drag(GameObject target, Vector2 from, Vector2 to)
        {
            if (target == null)
            {
                return false;
            }
            PointerEventData eventData = NewEventData(from);
            bool handled = MoveTo(target, eventData);
            GameObject press = Press(target, eventData, ref handled);
            GameObject drag = FindHandler<IDragHandler>(target);
            handled |= Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(eventData));
            eventData.position = to;
            eventData.delta = to - from;
            handled |= Execute<IDragHandler>(drag, h => h.OnDrag(eventData));
            eventData.delta = Vector2.zero;
            handled |= Execute<IEndDragHandler>(drag, h => h.OnEndDrag(eventData));
            handled |= Execute<IPointerUpHandler>(press, h => h.OnPointerUp(eventData));
            return handled;
        }

        public static bool Exit()
        {
            return MoveTo(null, NewEventData(new Vector2(Input.mousePosition.x, Input.mousePosition.y)));
        }

        internal static GameObject HitUiObject()
        {
            return _pointerEnter != null && _pointerEnter.activeInHierarchy && _pointerEnter.transform is RectTransform ? _pointerEnter : null;
        }

        private static PointerEventData NewEventData(Vector2 position)
        {
            return new PointerEventData(EventSystem.current) {position = position, pressPosition = position};
        }

        private static GameObject Press(GameObject target, PointerEventData eventData, ref bool handled)
        {
            GameObject press = FindHandler<IPointerDownHandler>(target);
            handled |= Execute<IPointerDownHandler>(press, h => h.OnPointerDown(eventData));
            eventData.pointerPress = press ?? FindHandler<IPointerClickHandler>(target);
            return eventData.pointerPress;
        }

        private static bool MoveTo(GameObject target, PointerEventData eventData)
        {
            bool handled = false;
            if (target == null || _pointerEnter == null)
            {
                foreach (GameObject left in _hovered.ToList())
                {
                    handled |= Execute<IPointerExitHandler>(left, h => h.OnPointerExit(eventData));
                }
                _hovered.Clear();
                _pointerEnter = null;
            }
            else if (_pointerEnter == target)
            {
                return false;
            }
            GameObject commonRoot = FindCommonRoot(_pointerEnter, target);
            for (Transform t = _pointerEnter == null ? null : _pointerEnter.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                handled |= Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(eventData));
                _hovered.Remove(t.gameObject);
            }
            _pointerEnter = target;
            for (Transform t = target == null ? null : target.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                handled |= Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(eventData));
                _hovered.Add(t.gameObject);
            }
            return handled;
        }

        private static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            for (Transform t = a.transform; t != null; t = t.parent)
            {
                if (b.transform.IsChildOf(t))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject FindHandler<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            if (target == null)
            {
                return new List<T>();
            }
            return target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour) || ((Behaviour) c).isActiveAndEnabled)).Cast<T>().ToList();
        }

        private static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
