// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM variables and the Fsm* value holders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        public string Name;
    }

    [Serializable] public class FsmString : NamedVariable { public string Value; public static implicit operator FsmString(string v) { return new FsmString { Value = v }; } }
    [Serializable] public class FsmBool : NamedVariable { public bool Value; public static implicit operator FsmBool(bool v) { return new FsmBool { Value = v }; } }
    [Serializable] public class FsmFloat : NamedVariable { public float Value; public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; } }
    [Serializable] public class FsmInt : NamedVariable { public int Value; public static implicit operator FsmInt(int v) { return new FsmInt { Value = v }; } }
    [Serializable] public class FsmGameObject : NamedVariable { public GameObject Value; public static implicit operator FsmGameObject(GameObject v) { return new FsmGameObject { Value = v }; } }
    [Serializable] public class FsmVector2 : NamedVariable { public Vector2 Value; public static implicit operator FsmVector2(Vector2 v) { return new FsmVector2 { Value = v }; } }
    [Serializable] public class FsmVector3 : NamedVariable { public Vector3 Value; public static implicit operator FsmVector3(Vector3 v) { return new FsmVector3 { Value = v }; } }

    /// <summary>An FSM's named variables; actions share one by holding the same instance.</summary>
    [Serializable]
    public class FsmVariables
    {
        public List<NamedVariable> Variables = new List<NamedVariable>();

        public T Add<T>(string name, T variable) where T : NamedVariable
        {
            variable.Name = name;
            Variables.Add(variable);
            return variable;
        }

        /// <summary>The declared GameObject variable with that name, or null.</summary>
        public FsmGameObject GetFsmGameObject(string name)
        {
            foreach (NamedVariable v in Variables) if (v.Name == name && v is FsmGameObject g) return g;
            return null;
        }
    }

    /// <summary>
    /// These attributes' constructors drop the text passed in, while PlayMaker's attributes keep it
    /// (category, tooltip or title) for its editor to show.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TitleAttribute : Attribute { public TitleAttribute(string text) { } }
}

namespace HutongGames.PlayMaker.Actions
{
    internal static class Namespace { }
}
