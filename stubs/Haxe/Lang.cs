// Stand-in for the Haxe C# target's runtime (haxe.lang): the dynamic objects, field access by
// hash, closures and conversions that the Haxe-generated files (buildings, gacha, gachaparser)
// call. Only what those files use; field hashes are Haxe's (h = 223 * h + c, kept to 31 bits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace haxe.lang
{
    /// <summary>Marker for the constructors that skip the Haxe constructor body.</summary>
    public class EmptyObject
    {
        public static readonly EmptyObject EMPTY = new EmptyObject();
    }

    /// <summary>
    /// Base of every generated class. The generated overrides handle their own fields by hash and
    /// pass the rest down here, where members are found by name through .NET reflection.
    /// </summary>
    public class HxObject
    {
        public virtual object __hx_setField(string field, int hash, object value, bool handleProperties)
        {
            return Runtime.slowSetField(this, field, value);
        }

        public virtual double __hx_setField_f(string field, int hash, double value, bool handleProperties)
        {
            __hx_setField(field, hash, value, handleProperties);
            return value;
        }

        public virtual object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            return Runtime.slowGetField(this, field, throwErrors, isCheck);
        }

        public virtual double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
        {
            return Runtime.toDouble(__hx_getField(field, hash, throwErrors, false, handleProperties));
        }

        public virtual object __hx_invokeField(string field, int hash, haxe.root.Array dynargs)
        {
            return Runtime.slowCallField(this, field, dynargs);
        }

        /// <summary>Lists the field names; the generated overrides push theirs and call down.</summary>
        public virtual void __hx_getFields(haxe.root.Array baseArr)
        {
        }

        /// <summary>
        /// The second form some files override (PrizeChest, PrizeResult). Reflect.fields calls this
        /// one, which then reaches the overrides of the first form.
        /// </summary>
        public virtual void __hx_getFields(haxe.root.Array<object> baseArr)
        {
            if (baseArr is haxe.root.Array arr)
            {
                __hx_getFields(arr);
            }
        }
    }

    /// <summary>An anonymous object: fields keyed by hash, in hash order.</summary>
    public class DynamicObject : HxObject
    {
        private readonly SortedDictionary<int, object> _fields = new SortedDictionary<int, object>();

        public DynamicObject(int[] hashes, object[] values, int[] floatHashes, double[] floatValues)
        {
            for (int i = 0; i < hashes.Length; i++)
            {
                _fields[hashes[i]] = values[i];
            }
            for (int i = 0; i < floatHashes.Length; i++)
            {
                _fields[floatHashes[i]] = floatValues[i];
            }
        }

        public override object __hx_setField(string field, int hash, object value, bool handleProperties)
        {
            FieldLookup.hash(field);
            _fields[hash] = value;
            return value;
        }

        public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            if (_fields.TryGetValue(hash, out object value))
            {
                return value;
            }
            return isCheck ? Runtime.undefined : null;
        }

        public override void __hx_getFields(haxe.root.Array baseArr)
        {
            foreach (int hash in _fields.Keys)
            {
                baseArr.push(FieldLookup.lookupHash(hash));
            }
        }
    }

    /// <summary>Field names by hash, for listing the fields of dynamic objects.</summary>
    public static class FieldLookup
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        static FieldLookup()
        {
            // Names that the generated files only ever write as literal hashes.
            foreach (string name in new[] { "categories", "gachas", "id", "prizes", "force_total_columns", "weight", "force_total", "category", "force_qty", "hightlight", "qty", "probability", "json", "type", "methodName", "className", "fileName", "lineNumber" })
            {
                hash(name);
            }
        }

        public static int hash(string name)
        {
            int h = 0;
            foreach (char c in name)
            {
                h = (int)((223L * h + c) % 0x80000000L);
            }
            lock (_names)
            {
                _names[h] = name;
            }
            return h;
        }

        public static string lookupHash(int hash)
        {
            lock (_names)
            {
                return _names.TryGetValue(hash, out string name) ? name : "#" + hash;
            }
        }
    }

    /// <summary>A Haxe function value; generated local functions override one of the invoke forms.</summary>
    public class Function : HxObject
    {
        public Function(int arity, int type)
        {
        }

        public virtual object __hx_invoke0_o()
        {
            throw new InvalidOperationException("function takes arguments");
        }

        /// <summary>A float argument comes in the first slot, any other in the second.</summary>
        public virtual object __hx_invoke1_o(double __fn_float1, object __fn_dyn1)
        {
            throw new InvalidOperationException("function does not take one argument");
        }

        public virtual object __hx_invokeDynamic(haxe.root.Array args)
        {
            switch (args.length)
            {
                case 0: return __hx_invoke0_o();
                case 1: return __hx_invoke1_o(0.0, args[0]);
                default: throw new InvalidOperationException("too many arguments");
            }
        }
    }

    /// <summary>A method bound to its object, invoked through the object's __hx_invokeField.</summary>
    public class Closure : Function
    {
        public object obj;
        public string field;
        public int hash;

        public Closure(object obj, string field, int hash) : base(-1, -1)
        {
            this.obj = obj;
            this.field = field;
            this.hash = hash;
        }

        public override object __hx_invoke0_o()
        {
            return __hx_invokeDynamic(new haxe.root.Array());
        }

        public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1)
        {
            return __hx_invokeDynamic(new haxe.root.Array(new[] { __fn_dyn1 == Runtime.undefined ? __fn_float1 : __fn_dyn1 }));
        }

        public override object __hx_invokeDynamic(haxe.root.Array args)
        {
            return Runtime.callField(obj, field, hash, args);
        }
    }

    public static class Runtime
    {
        /// <summary>What a field check returns for a field that is not there.</summary>
        public static readonly object undefined = new object();

        public static string toString(object obj)
        {
            switch (obj)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case double d: return toString(d);
                default: return Convert.ToString(obj, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Haxe prints whole floats without a fraction: 5.0 is "5".</summary>
        public static string toString(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        public static int toInt(object obj)
        {
            switch (obj)
            {
                case null: return 0;
                case int i: return i;
                case double d: return (int)d;
                case bool b: return b ? 1 : 0;
                default: return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
            }
        }

        public static double toDouble(object obj)
        {
            return obj == null ? 0.0 : Convert.ToDouble(obj, CultureInfo.InvariantCulture);
        }

        public static bool toBool(object obj)
        {
            return obj != null && (bool)obj;
        }

        public static string concat(string a, string b)
        {
            return (a ?? "null") + (b ?? "null");
        }

        /// <summary>Haxe's == on dynamic values: numbers by value, the rest by Equals.</summary>
        public static bool eq(object a, object b)
        {
            if (isNumber(a) && isNumber(b))
            {
                return toDouble(a) == toDouble(b);
            }
            return Equals(a, b);
        }

        private static bool isNumber(object o)
        {
            return o is int || o is double || o is long || o is float;
        }

        public static object getField(object obj, string field, int hash, bool throwErrors)
        {
            switch (obj)
            {
                case null:
                    if (throwErrors)
                    {
                        throw new NullReferenceException("field " + field + " of null");
                    }
                    return null;
                case HxObject hx:
                    return hx.__hx_getField(field, hash, throwErrors, false, false);
                case string s when field == "length":
                    return s.Length;
                default:
                    return slowGetField(obj, field, throwErrors, false);
            }
        }

        public static object setField(object obj, string field, int hash, object value)
        {
            if (obj is HxObject hx)
            {
                return hx.__hx_setField(field, hash, value, false);
            }
            return slowSetField(obj, field, value);
        }

        public static double setField_f(object obj, string field, int hash, double value)
        {
            if (obj is HxObject hx)
            {
                return hx.__hx_setField_f(field, hash, value, false);
            }
            slowSetField(obj, field, value);
            return value;
        }

        public static object callField(object obj, string field, int hash, haxe.root.Array args)
        {
            switch (obj)
            {
                case HxObject hx:
                    return hx.__hx_invokeField(field, hash, args);
                case string s:
                    switch (field)
                    {
                        case "split": return StringExt.split(s, toString(args[0]));
                        case "indexOf": return StringExt.indexOf(s, toString(args[0]), args[1]);
                        case "substr": return StringExt.substr(s, toInt(args[0]), args[1]);
                    }
                    break;
            }
            return slowCallField(obj, field, args);
        }

        /// <summary>Reads a public field or property by name; a method comes back as a closure.</summary>
        public static object slowGetField(object obj, string field, bool throwErrors, bool isCheck)
        {
            Type type = obj.GetType();
            FieldInfo f = type.GetField(field);
            if (f != null)
            {
                return f.GetValue(obj);
            }
            PropertyInfo p = type.GetProperty(field);
            if (p != null)
            {
                return p.GetValue(obj);
            }
            if (Array.Exists(type.GetMethods(), m => m.Name == field))
            {
                return new Closure(obj, field, FieldLookup.hash(field));
            }
            if (isCheck)
            {
                return undefined;
            }
            if (throwErrors)
            {
                throw new MissingMemberException(type.FullName, field);
            }
            return null;
        }

        public static object slowSetField(object obj, string field, object value)
        {
            Type type = obj.GetType();
            FieldInfo f = type.GetField(field);
            if (f != null)
            {
                f.SetValue(obj, value);
                return value;
            }
            PropertyInfo p = type.GetProperty(field);
            if (p == null)
            {
                throw new MissingMemberException(type.FullName, field);
            }
            p.SetValue(obj, value);
            return value;
        }

        /// <summary>Calls a public method by name with as many parameters as there are arguments.</summary>
        public static object slowCallField(object obj, string field, haxe.root.Array args)
        {
            int count = args == null ? 0 : args.length;
            MethodInfo method = Array.Find(obj.GetType().GetMethods(), m => m.Name == field && m.GetParameters().Length == count);
            if (method == null)
            {
                throw new MissingMethodException(obj.GetType().FullName, field);
            }
            object[] values = new object[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = args[i];
            }
            return method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, values, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Haxe's String methods.</summary>
    public static class StringExt
    {
        public static int indexOf(string me, string str, object startIndex)
        {
            int start = startIndex == null ? 0 : Runtime.toInt(startIndex);
            return start > me.Length ? -1 : me.IndexOf(str, start, StringComparison.Ordinal);
        }

        /// <summary>The result is a haxe.root.Array, so it also serves where that form is cast.</summary>
        public static haxe.root.Array<object> split(string me, string delimiter)
        {
            return new haxe.root.Array(me.Split(delimiter));
        }

        /// <summary>A negative pos counts from the end; a null len runs to the end.</summary>
        public static string substr(string me, int pos, object len)
        {
            if (pos < 0)
            {
                pos = Math.Max(0, me.Length + pos);
            }
            if (pos >= me.Length)
            {
                return "";
            }
            int count = len == null ? me.Length - pos : Runtime.toInt(len);
            if (count < 0)
            {
                count = Math.Max(0, me.Length - pos + count);
            }
            return me.Substring(pos, Math.Min(count, me.Length - pos));
        }
    }
}
