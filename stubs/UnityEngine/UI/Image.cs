// Stand-in for Unity's UI Image and RawImage (the Unity engine is not available outside Unity).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private bool _preserveAspect;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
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
    }
}
