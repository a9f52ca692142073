/*
 * Recolors this object's Renderer through a named material color property. It keeps the shared
 * material's color from Initialize as InitialColor and the last painted color as CurrentColor.
 * Paint does nothing until Initialize has run.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class MaterialColor : MonoBehaviour, IColorable, Zenject.IInitializable
    {
        public Color InitialColor { get; private set; }
        public Color CurrentColor { get; private set; }

        public enum EMaterialMode
        {
            Single,
            Shared
        }

        public EMaterialMode materialMode = EMaterialMode.Single;
        private Renderer _renderer;
        private bool _initialized = false;
        public string colorPropertyName = "_Color";

        public void Paint(Color color)
        {
            if (!_initialized)
                return;

            // Shared writes to the shared material, which every renderer using that material
            // displays. Single goes through Renderer.material, which gives this renderer its own
            // instance.
            switch (materialMode)
            {
                case EMaterialMode.Shared:
                    _renderer.sharedMaterial.SetColor(colorPropertyName, color);
                    break;
                case EMaterialMode.Single:
                    _renderer.material.SetColor(colorPropertyName, color);
                    break;
            }

            CurrentColor = color;
        }

        public void Initialize()
        {
            _initialized = false;
            _renderer = GetComponent<Renderer>();
            // InitialColor comes from the material's main color, not from colorPropertyName, so
            // the two can differ when a custom property name is set.
            InitialColor = _renderer.sharedMaterial.color;
            CurrentColor = InitialColor;

            _initialized = true;
        }
    }
}
