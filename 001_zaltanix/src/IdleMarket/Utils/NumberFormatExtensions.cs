using System;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// How the UI writes money and times: amounts shortened by thousands with a unit letter
    /// (1.25K, 3.4M, ...), and durations as the two largest of hours, minutes and seconds.
    /// </summary>
    public static class NumberFormatExtensions
    {
        private static readonly string[] Units = { "", "K", "M", "B", "T", "aa", "bb", "cc", "dd", "ee", "ff", "gg", "hh", "ii", "jj" };

        /// <summary>The amount divided by its power of a thousand, two decimals at most; unit gets its letter.</summary>
        public static string ToShortUnit(this double value, out string unit)
        {
            int index = UnitIndex(value);
            unit = Units[index];
            return (value / Math.Pow(1000, index)).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>As ToShortUnit, with no decimals.</summary>
        public static string ToShortNoDecimalsUnit(this double value, out string unit)
        {
            int index = UnitIndex(value);
            unit = Units[index];
            return Math.Floor(value / Math.Pow(1000, index)).ToString("0", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToShortUnitWithUnits(this double value)
        {
            string number = value.ToShortUnit(out string unit);
            return number + unit;
        }

        /// <summary>An integer with its thousands separated by dots: 1234567 as "1.234.567".</summary>
        public static string ToDotSeparated(this int value)
        {
            return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.');
        }

        /// <summary>Seconds as "1h 05m", "4m 02s" or "12s".</summary>
        public static string ToShortReadableTime(this float seconds)
        {
            int total = Math.Max(0, (int)Math.Ceiling(seconds));
            int hours = total / 3600;
            int minutes = total % 3600 / 60;
            int secs = total % 60;
            if (hours > 0) return $"{hours}h {minutes:00}m";
            if (minutes > 0) return $"{minutes}m {secs:00}s";
            return $"{secs}s";
        }

        private static int UnitIndex(double value)
        {
            int index = 0;
            double abs = Math.Abs(value);
            while (abs >= 1000 && index < Units.Length - 1)
            {
                abs /= 1000;
                index++;
            }
            return index;
        }
    }
}
