// Stand-in for UnityEngine.Hash128: a 128-bit hash parsed from and printed as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly ulong _high;
        private readonly ulong _low;

        private Hash128(ulong high, ulong low) { _high = high; _low = low; }

        public bool isValid => _high != 0 || _low != 0;

        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").PadRight(32, '0');
            ulong high, low;
            if (!ulong.TryParse(s.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out high)) high = 0;
            if (!ulong.TryParse(s.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out low)) low = 0;
            return new Hash128(high, low);
        }

        public bool Equals(Hash128 other) { return _high == other._high && _low == other._low; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return HashCode.Combine(_high, _low); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
        public override string ToString() { return _high.ToString("x16") + _low.ToString("x16"); }
    }
}
