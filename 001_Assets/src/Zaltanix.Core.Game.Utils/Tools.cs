using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public static class Tools
    {
        public static Color HexToRGB(string hex)
        {
            hex = hex.TrimStart('#');
            float r = Convert.ToByte(hex.Substring(0, 2), 16) / 255f;
            float g = Convert.ToByte(hex.Substring(2, 2), 16) / 255f;
            float b = Convert.ToByte(hex.Substring(4, 2), 16) / 255f;
            float a = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) / 255f : 1f;
            return new Color(r, g, b, a);
        }
    }
}
