using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    [CreateAssetMenu(menuName = "Zaltanix/Color Library")]
    public class ColorLibrary : ScriptableObject, IColorLibrary
    {
        [Serializable]
        public class AssociatedColor
        {
            public string key;
            public Color color = Color.white;
        }

        [SerializeField]
        private List<AssociatedColor> _colors = new List<AssociatedColor>();

        public Color GetAssociatedColor(string key)
        {
            AssociatedColor associated = _colors.Find(entry => string.Equals(entry.key, key, StringComparison.OrdinalIgnoreCase));
            if (associated != null) return associated.color;

            UnityEngine.Debug.LogWarning("No color associated to " + key);
            return Color.white;
        }
    }
}
