// Stand-in for how Unity's Instantiate treats behaviours: a clone is a new behaviour (not yet
// awoken, started or enabled, with no coroutines of its own), woken when its object is active.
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
    }
}
