// Stand-in for Unity's UI layout components, which keep their settings and lay nothing out (the Unity engine is not available outside Unity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float _preferredWidth = -1f;
        [SerializeField] private float _preferredHeight = -1f;

        public virtual float preferredWidth
        {
            get { return _preferredWidth; }
            set { _preferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return _preferredHeight; }
            set { _preferredHeight = value; }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private RectOffset _padding = new RectOffset();

        public RectOffset padding
        {
            get { return _padding; }
            set { _padding = value; }
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
