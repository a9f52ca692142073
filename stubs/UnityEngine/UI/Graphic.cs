// Stand-in for Unity's UI Graphic (the Unity engine is not available outside Unity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Material _material;
        [SerializeField] private bool _raycastTarget = true;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public virtual Material material
        {
            get { return _material != null ? _material : defaultMaterial; }
            set { _material = value; }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (_defaultGraphicMaterial == null)
                {
                    _defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) {name = "Default UI Material"};
                }
                return _defaultGraphicMaterial;
            }
        }

        public virtual bool raycastTarget
        {
            get { return _raycastTarget; }
            set { _raycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
