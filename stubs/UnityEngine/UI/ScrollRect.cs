// Stand-in for Unity's UI ScrollRect (the Unity engine is not available outside Unity): a drag moves its content by the pointer's movement.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private float _horizontalNormalizedPosition;
        [SerializeField] private float _verticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return _horizontalNormalizedPosition; }
            set { _horizontalNormalizedPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return _verticalNormalizedPosition; }
            set { _verticalNormalizedPosition = value; }
        }

        public void OnDrag(PointerEventData eventData)
        {
            Rect view = ((RectTransform) transform).rect;
            if (_content != null && _content.rect.width > view.width)
            {
                _horizontalNormalizedPosition = Mathf.Clamp01(_horizontalNormalizedPosition - eventData.delta.x / (_content.rect.width - view.width));
            }
            if (_content != null && _content.rect.height > view.height)
            {
                _verticalNormalizedPosition = Mathf.Clamp01(_verticalNormalizedPosition - eventData.delta.y / (_content.rect.height - view.height));
            }
        }
    }
}
