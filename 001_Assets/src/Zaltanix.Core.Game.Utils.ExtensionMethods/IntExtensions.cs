namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class IntExtensions
    {
        public static string ToDotSeparated(this int value, string format = "N0")
        {
            return value.ToString(format, NumberFormat.DotSeparated);
        }
    }
}
