using System;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// A count of seconds as a date from the Unix epoch (UTC): a span of 60 reads 00:01:00.
        /// </summary>
        public static DateTime ToDateTime(this int seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
        }
    }
}
