// Stand-in for UnityEngine.Hash128: a 128-bit hash parsed from 32 hex digits.
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128
    {
        private readonly ulong _high;
        private readonly ulong _low;

        private Hash128(ulong high, ulong low) { _high = high; _low = low; }

        /// <summary>The first 32 hex digits; what is not hex reads as 0.</summary>
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").PadRight(32, '0');
            ulong high, low;
            if (!ulong.TryParse(s.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out high)) high = 0;
            if (!ulong.TryParse(s.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out low)) low = 0;
            return new Hash128(high, low);
        }

        public override string ToString() { return _high.ToString("x16") + _low.ToString("x16"); }
    }
}
