using System;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public enum TIME_UNIT
    {
        MINUTES,
        SECONDS
    }

    public static class FloatExtensions
    {
        public static string ToDotSeparated(this float value, string format = "N0")
        {
            return value.ToString(format, NumberFormat.DotSeparated);
        }

        public static string ToCronometer(this float seconds, TIME_UNIT largest, TIME_UNIT smallest)
        {
            int remaining = Math.Max(0, (int) Math.Ceiling(seconds));
            var parts = new List<string>();
            for (TIME_UNIT unit = largest; unit <= smallest; unit++)
            {
                int length = unit == TIME_UNIT.MINUTES ? 60 : 1;
                parts.Add((remaining / length).ToString("00"));
                remaining %= length;
            }
            return string.Join(":", parts);
        }
    }
}
