using System.Collections.Generic;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public enum TIME_UNIT
    {
        SECONDS,
        MINUTES,
        HOURS,
        DAYS
    }

    public static class TimeExtensions
    {
        private static readonly int[] UnitSeconds = { 1, 60, 3600, 86400 };
        private static readonly string[] UnitLetters = { "s", "m", "h", "d" };

        /// <summary>
        /// Seconds written in the units from maxUnit down to minUnit, leading zero units left out,
        /// at most maxParts of them (-1: no limit); e.g. 5400 in minutes to hours is "1h 30m".
        /// </summary>
        public static string ToShortReadableTime(this int seconds, int maxParts, TIME_UNIT minUnit, TIME_UNIT maxUnit)
        {
            var parts = new List<string>();
            int left = seconds < 0 ? 0 : seconds;
            for (int unit = (int)maxUnit; unit >= (int)minUnit; unit--)
            {
                int amount = left / UnitSeconds[unit];
                left -= amount * UnitSeconds[unit];
                if (amount == 0 && parts.Count == 0 && unit != (int)minUnit)
                    continue;
                parts.Add(amount + UnitLetters[unit]);
                if (maxParts > 0 && parts.Count == maxParts)
                    break;
            }
            return string.Join(" ", parts);
        }
    }
}
