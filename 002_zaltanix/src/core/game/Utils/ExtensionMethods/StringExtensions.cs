using System;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class StringExtensions
    {
        /// <summary>
        /// The enum member named by the string, or defaultValue when no member has that name.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct
        {
            T result;
            return Enum.TryParse(value, out result) ? result : defaultValue;
        }
    }
}
