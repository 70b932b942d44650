// Stand-in for haxe.format.JsonParser and haxe.format.JsonPrinter: JSON objects become
// DynamicObjects, arrays haxe.root.Array, numbers int (or double when they need a fraction or
// exponent); printing walks maps, arrays and Haxe objects through their field lists.
using System;
using System.Globalization;
using System.Text;
using haxe.ds;
using haxe.lang;
using haxe.root;
using Array = haxe.root.Array;

namespace haxe.format
{
    public class JsonParser : HxObject
    {
        private readonly string _str;
        private int _pos;

        public JsonParser(string str)
        {
            _str = str;
        }

        public object parseRec()
        {
            SkipSpaces();
            char c = _str[_pos];
            switch (c)
            {
                case '{':
                    {
                        _pos++;
                        DynamicObject obj = new DynamicObject(new int[0], new object[0], new int[0], new double[0]);
                        if (Next() == '}')
                        {
                            _pos++;
                            return obj;
                        }
                        while (true)
                        {
                            string key = ParseString();
                            Expect(':');
                            obj.__hx_setField(key, FieldLookup.hash(key), parseRec(), false);
                            if (Next() == ',')
                            {
                                _pos++;
                                continue;
                            }
                            Expect('}');
                            return obj;
                        }
                    }
                case '[':
                    {
                        _pos++;
                        Array arr = new Array();
                        if (Next() == ']')
                        {
                            _pos++;
                            return arr;
                        }
                        while (true)
                        {
                            arr.push(parseRec());
                            if (Next() == ',')
                            {
                                _pos++;
                                continue;
                            }
                            Expect(']');
                            return arr;
                        }
                    }
                case '"':
                    return ParseString();
                case 't':
                    return Word("true", true);
                case 'f':
                    return Word("false", false);
                case 'n':
                    return Word("null", null);
                // Any character not handled above goes to number parsing here, while Haxe's parser
                // sends only a digit or '-' there and throws an invalid-char error for anything
                // else. In this stub such a character gives empty text, and double.Parse throws a
                // FormatException.
                default:
                    return ParseNumber();
            }
        }

        private char Next()
        {
            SkipSpaces();
            return _str[_pos];
        }

        private void SkipSpaces()
        {
            while (_pos < _str.Length && char.IsWhiteSpace(_str[_pos]))
            {
                _pos++;
            }
        }

        private void Expect(char c)
        {
            if (Next() != c)
            {
                throw new FormatException("Invalid char " + _str[_pos] + " at position " + _pos);
            }
            _pos++;
        }

        private object Word(string word, object value)
        {
            if (string.CompareOrdinal(_str, _pos, word, 0, word.Length) != 0)
            {
                throw new FormatException("Invalid char " + _str[_pos] + " at position " + _pos);
            }
            _pos += word.Length;
            return value;
        }

        private string ParseString()
        {
            Expect('"');
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                char c = _str[_pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                c = _str[_pos++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(_str.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        _pos += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
        }

        private object ParseNumber()
        {
            int start = _pos;
            // This takes any run of sign, digit, dot and exponent characters and leaves
            // int.TryParse or double.Parse to judge it, whereas Haxe's parser checks the shape as
            // it reads. Here "1.2.3" fails with a FormatException from double.Parse.
            while (_pos < _str.Length && "+-0123456789.eE".IndexOf(_str[_pos]) >= 0)
            {
                _pos++;
            }
            string text = _str.Substring(start, _pos - start);
            if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int i))
            {
                return i;
            }
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    public class JsonPrinter : HxObject
    {
        /// <summary>replacer and space are not used by the callers and are ignored.</summary>
        public static string print(object o, object replacer, object space)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, o);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null:
                    sb.Append("null");
                    break;
                case string s:
                    Quote(sb, s);
                    break;
                case bool b:
                    sb.Append(b ? "true" : "false");
                    break;
                case double d:
                    sb.Append(double.IsFinite(d) ? Runtime.toString(d) : "null");
                    break;
                case int _:
                case long _:
                    sb.Append(Runtime.toString(v));
                    break;
                case Array<object> arr:
                    sb.Append('[');
                    for (int i = 0; i < arr.length; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        Write(sb, arr[i]);
                    }
                    sb.Append(']');
                    break;
                case StringMap<object> map:
                    sb.Append('{');
                    bool firstKey = true;
                    foreach (var pair in map.items)
                    {
                        WriteField(sb, pair.Key, pair.Value, ref firstKey);
                    }
                    sb.Append('}');
                    break;
                case HxObject hx:
                    sb.Append('{');
                    bool first = true;
                    Array fields = Reflect.fields(hx);
                    for (int i = 0; i < fields.length; i++)
                    {
                        string name = Runtime.toString(fields[i]);
                        WriteField(sb, name, Reflect.field(hx, name), ref first);
                    }
                    sb.Append('}');
                    break;
                default:
                    // Values of any other type, such as Haxe enum values, print here as their
                    // quoted ToString text, whereas Haxe's printer writes an enum value as its
                    // index.
                    Quote(sb, v.ToString());
                    break;
            }
        }

        private static void WriteField(StringBuilder sb, string name, object value, ref bool first)
        {
            if (value is Function)
            {
                return;
            }
            if (!first)
            {
                sb.Append(',');
            }
            first = false;
            Quote(sb, name);
            sb.Append(':');
            Write(sb, value);
        }

        private static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
