// Stand-in for Odin Inspector's ShowInInspector attribute: an editor-only marker, no runtime effect.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All)]
    public class ShowInInspectorAttribute : Attribute { }
}
