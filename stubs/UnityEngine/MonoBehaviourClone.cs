// Stand-in for how Unity's Instantiate treats behaviours: a clone is a new behaviour (not yet
// awoken, started or enabled, with no coroutines of its own), woken when its object is active.
// Unity constructs the clone and copies only its serialized fields (public ones and
// [SerializeField] ones), so a game script's other fields start as its constructor sets them
// (a list it keeps is its own, not the original's).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour
    {
        internal override void ResetForClone(GameObject go)
        {
            base.ResetForClone(go);
            awoken = false;
            started = false;
            enabledSent = false;
            typeof(MonoBehaviour).GetField("coroutines", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, new List<Coroutine>());
        }

        /// <summary>The copy's fields that Unity does not serialize get a new instance's values
        /// (for the game's own scripts; the engine's stand-ins keep their state as native data).</summary>
        internal static void ResetUnserializedFields(Component copy)
        {
            Type type = copy.GetType();
            if (type.Assembly == typeof(Object).Assembly) return;
            object fresh = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsInitOnly && f.GetCustomAttribute<NonSerializedAttribute>() == null) || f.GetCustomAttribute<SerializeField>() != null;
                    if (!serialized) f.SetValue(copy, f.GetValue(fresh));
                }
            }
        }
    }
}
