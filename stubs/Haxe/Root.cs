// Stand-in for the Haxe standard library's top-level classes as the C# target emits them
// (haxe.root): Array, Std, Reflect and StringTools, with the members the generated files call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using haxe.lang;

namespace haxe.root
{
    /// <summary>
    /// Haxe's Array. Reading past the end gives the default value instead of throwing, and writing
    /// past the end grows the array.
    /// </summary>
    public class Array<T> : HxObject
    {
        protected readonly List<T> items;

        public Array()
        {
            items = new List<T>();
        }

        public Array(T[] native)
        {
            items = new List<T>(native);
        }

        public int length => items.Count;

        public T this[int index]
        {
            get { return __get(index); }
            set { __set(index, value); }
        }

        public T __get(int index)
        {
            return index >= 0 && index < items.Count ? items[index] : default(T);
        }

        public T __set(int index, T value)
        {
            while (items.Count <= index)
            {
                items.Add(default(T));
            }
            items[index] = value;
            return value;
        }

        public int push(T x)
        {
            items.Add(x);
            return items.Count;
        }

        public T pop()
        {
            if (items.Count == 0)
            {
                return default(T);
            }
            T last = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return last;
        }

        /// <summary>A negative pos counts from the end; pos is clamped to the array.</summary>
        public void insert(int pos, T x)
        {
            if (pos < 0)
            {
                pos = Math.Max(0, items.Count + pos);
            }
            items.Insert(Math.Min(pos, items.Count), x);
        }

        public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            return field == "length" ? items.Count : base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
        }
    }

    /// <summary>The untyped form most generated files use (Array of Dynamic).</summary>
    public class Array : Array<object>
    {
        public Array()
        {
        }

        public Array(object[] native) : base(native)
        {
        }
    }

    public static class Std
    {
        private static readonly Random _random = new Random();
        private static readonly Regex _int = new Regex(@"^\s*([+-]?)(0[xX][0-9a-fA-F]+|\d+)");
        private static readonly Regex _float = new Regex(@"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?");

        /// <summary>A number in [0, x); 0 when x is 0 or less.</summary>
        public static int random(int x)
        {
            if (x <= 0)
            {
                return 0;
            }
            lock (_random)
            {
                return _random.Next(x);
            }
        }

        /// <summary>
        /// The leading integer of the text ("12abc" is 12), boxed, or null when it starts with no
        /// number.
        /// </summary>
        public static object parseInt(string x)
        {
            Match m = x == null ? Match.Empty : _int.Match(x);
            if (!m.Success)
            {
                return null;
            }
            string digits = m.Groups[2].Value;
            long value = digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(digits.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(digits, CultureInfo.InvariantCulture);
            return (int)(m.Groups[1].Value == "-" ? -value : value);
        }

        /// <summary>The leading number of the text, or NaN.</summary>
        public static double parseFloat(string x)
        {
            Match m = x == null ? Match.Empty : _float.Match(x);
            return m.Success ? double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : double.NaN;
        }
    }

    public static class Reflect
    {
        public static Array fields(object o)
        {
            Array names = new Array();
            if (o is HxObject hx)
            {
                hx.__hx_getFields((Array<object>)names);
            }
            return names;
        }

        public static object field(object o, string field)
        {
            return Runtime.getField(o, field, FieldLookup.hash(field), false);
        }

        public static bool hasField(object o, string field)
        {
            if (o is HxObject hx)
            {
                return hx.__hx_getField(field, FieldLookup.hash(field), false, true, false) != Runtime.undefined;
            }
            return o != null && o.GetType().GetField(field) != null;
        }
    }

    public static class StringTools
    {
        public static string replace(string s, string sub, string by)
        {
            return s.Replace(sub, by);
        }
    }
}
