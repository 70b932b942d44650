// Stand-in for Behavior Designer's shared variables: a value holder a behaviour tree reads.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class SharedVariable<T>
    {
        public T Value { get; set; }
    }

    public class SharedVector3 : SharedVariable<Vector3>
    {
    }
}
