/*
 * Provides class-style enumerations. Each instance gets a process-wide sequential Value and an
 * upper-cased Name, and compares and equals other instances by Value. Values are looked up by name
 * through reflection on a type's public static fields. An unknown name logs an error and falls
 * back to the type's default value.
 */
using System;
using UnityEngine;
using System.Reflection;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace Zaltanix.Lang
{

public class EnumBaseParseException : Exception
{
    public EnumBaseParseException(string msg) : base(msg)
    {
    }
}

public abstract class EnumBaseType : IComparable<EnumBaseType>, IEquatable<EnumBaseType>
{
    /// <summary>
    /// Shared by every subclass, so Values are unique across all enumeration types and follow
    /// construction order, not a per-type count.
    /// </summary>
    private static int id = 0;
    public abstract EnumBaseType GetDefaultValue();

    public int Value { get; protected set; }

    public string Name { get; protected set; }

    public EnumBaseType(string name)
    {
        this.Value = id++;

        this.Name = name.ToUpper();
    }

    public int CompareTo(EnumBaseType other)
    {
        if (other.IsNull())
            return -1;

        // Orders by descending Value: if this is 2 and other is 5, the result is 3, so this sorts
        // after other.
        return other.Value - this.Value;
    }

    public bool Equals(EnumBaseType other)
    {
        if (other.IsNull())
            return false;

        return this.Value == other.Value;
    }

    public static bool operator ==(EnumBaseType stat, EnumBaseType other)
    {
        if (stat.IsNull())
        {
            if (other.IsNull())
                return true;
            else
                return false;
        }
        else
        {
            return stat.Equals(other);
        }
    }

    public static bool operator !=(EnumBaseType stat, EnumBaseType other)
    {
        return !(stat == other);
    }

    public static TRet Parse<TRet>(string name)
    {
        return Parse<TRet, TRet>(name);
    }

    public static TRet[] Parse<TRet>(string[] names)
    {
        return Parse<TRet, TRet>(names);
    }

    public static TRet[] Parse<TRet, TVal>(string[] names)
    {
        TRet[] settings = new TRet[names.Length];

        for (int i = 0; i < names.Length; i++)
        {
            settings[i] = Parse<TRet, TVal>(names[i]);
        }

        return settings;
    }

    public static TRet Parse<TRet, TVal>(string name)
    {
        name = name.Trim();

        Type enumBaseType = typeof(TVal);

        // FlattenHierarchy lets fields declared on a base type be found, and IgnoreCase means
        // "fire" matches a field named FIRE.
        FieldInfo fInfo = enumBaseType.GetField(name,
                BindingFlags.Static
                | BindingFlags.FlattenHierarchy
                | BindingFlags.Public
                | BindingFlags.IgnoreCase);

        if (fInfo == null)
        {
            MethodInfo fMethodInfo = enumBaseType.GetMethod("GetDefaultValue");

            object[] ConstructorArguments = new object[] { "new" };
            // Needs a constructor taking one string, and building this throwaway instance also
            // advances the shared Value counter.
            object enumBaseTypeVal = Activator.CreateInstance(enumBaseType, ConstructorArguments);

            Debug.LogError(name + " is not defined for type " + enumBaseType);

            // Invoked on the throwaway instance, so the fallback is whatever that type's
            // GetDefaultValue returns, cast to TRet.
            return (TRet)fMethodInfo.Invoke(enumBaseTypeVal, null);
        }
        else
        {
            return (TRet)fInfo.GetValue(null);
        }
    }

    public override string ToString()
    {
        return this.Name;
    }
}
}
