using UnityEngine;

namespace Zaltanix.Zombies.Utils
{
    public static class ComponentExtensions
    {
        public static RectTransform rectTransform(this Component component)
        {
            return component.transform as RectTransform;
        }
    }
}
