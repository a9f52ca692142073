using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IColorable
    {
        Color InitialColor { get; }
        Color CurrentColor { get; }
        void Paint(Color color);
        void Initialize();
    }
}
