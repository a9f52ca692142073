// Stand-in for Unity's UI Image and RawImage (the Unity engine is not available outside Unity).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField] private Sprite _sprite;
        [SerializeField] private Type _type = Type.Simple;
        [SerializeField] private bool _preserveAspect;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Type type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool preserveAspect
        {
            get { return _preserveAspect; }
            set { _preserveAspect = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public void SetNativeSize()
        {
            if (_sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(_sprite.rect.width, _sprite.rect.height);
            }
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture _texture;

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }
}
