// Stand-in for Unity's UI ScrollRect (the Unity engine is not available outside Unity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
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
    }
}
