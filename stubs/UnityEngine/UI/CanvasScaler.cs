// Stand-in for Unity's UI CanvasScaler (the Unity engine is not available outside Unity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 _referenceResolution = new Vector2(800f, 600f);
        [SerializeField] private float _matchWidthOrHeight;

        public Vector2 referenceResolution
        {
            get { return _referenceResolution; }
            set { _referenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return _matchWidthOrHeight; }
            set { _matchWidthOrHeight = value; }
        }
    }
}
