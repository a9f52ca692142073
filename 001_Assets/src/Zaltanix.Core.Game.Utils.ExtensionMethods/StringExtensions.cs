using System;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class StringExtensions
    {
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct
        {
            T result;
            if (string.IsNullOrEmpty(value) || !Enum.TryParse(value.Trim(), true, out result)) return defaultValue;
            return result;
        }
    }
}
