using System.Collections.Generic;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items joined by the separator: ["Shop","Open"] with "/" gives "Shop/Open".
        /// </summary>
        public static string ToReadableString<T>(this IEnumerable<T> items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
