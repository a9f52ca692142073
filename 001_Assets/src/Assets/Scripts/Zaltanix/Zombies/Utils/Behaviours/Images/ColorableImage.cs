/*
 * Recolors a UI Image and can replace the painted color's alpha with the fixed alpha field. Paint
 * is ignored until Initialize has captured the Image and its starting color.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours.Images
{
    [RequireComponent(typeof(Image))]
    public class ColorableImage : MonoBehaviour, IColorable, IInitializable
    {
        public bool forceAlpha;
        public float alpha;

        private Image _icon;

        public Color InitialColor { get; private set; }
        public Color CurrentColor { get; private set; }

        public void Paint(Color color)
        {
            if (!IsInitialized)
                return;

            // Color is a struct, so only this local copy changes: with forceAlpha set and alpha
            // 0.5, painting opaque red stores red at half alpha in both the Image and
            // CurrentColor.
            if (forceAlpha) color.a = alpha;
            _icon.color = color;
            CurrentColor = color;
        }

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            if (IsInitialized)
                return;

            _icon = GetComponent<Image>();
            InitialColor = _icon.color;
            IsInitialized = true;
        }
    }
}
