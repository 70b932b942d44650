using System.Globalization;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class NumberExtensions
    {
        private static readonly NumberFormatInfo DotSeparated = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };

        /// <summary>
        /// The number with its thousands separated by dots, e.g. 12500 as "12.500".
        /// </summary>
        public static string ToDotSeparated(this int value, string format = "N0")
        {
            return value.ToString(format, DotSeparated);
        }
    }
}
