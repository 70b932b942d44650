// Stand-in for UnityEngine.Scripting (the attribute that keeps code from being stripped).
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute { }
}
