using System.Globalization;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    internal static class NumberFormat
    {
        public static readonly NumberFormatInfo DotSeparated = new NumberFormatInfo
        {
            NumberGroupSeparator = ".",
            NumberDecimalSeparator = ",",
            NegativeSign = "-",
            PositiveSign = "+"
        };
    }
}
