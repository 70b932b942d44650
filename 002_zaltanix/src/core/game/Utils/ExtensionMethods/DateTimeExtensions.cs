using System;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC, as the server's timestamps count them.
        /// </summary>
        public static int ToTimestamp(this DateTime date)
        {
            return (int)(date.ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>
        /// The UTC date of a timestamp in seconds since 1970-01-01.
        /// </summary>
        public static DateTime ToDate(this int timestamp)
        {
            return Epoch.AddSeconds(timestamp);
        }
    }
}
