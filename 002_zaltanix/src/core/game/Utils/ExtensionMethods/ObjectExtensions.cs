using System;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Null for plain references and, through Unity's equality, for destroyed objects.
        /// </summary>
        public static bool IsNull(this object obj)
        {
            if (obj is UnityEngine.Object unityObject)
            {
                return unityObject == null;
            }

            return obj == null;
        }

        /// <summary>
        /// Parses the string as a value of the enum (case ignored); an empty or unknown string gives defaultValue.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            T result;
            return Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result) ? result : defaultValue;
        }

        /// <summary>
        /// Seconds since 1970-01-01 00:00 UTC.
        /// </summary>
        public static int ToTimestamp(this DateTime date)
        {
            return (int) (date - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// The UTC date of a timestamp in seconds since 1970-01-01.
        /// </summary>
        public static DateTime ToDate(this int timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
        }

        /// <summary>
        /// The date of the week's first day (startOfWeek) on or before the date.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek startOfWeek)
        {
            int diff = (7 + (date.DayOfWeek - startOfWeek)) % 7;
            return date.AddDays(-diff).Date;
        }
    }
}
