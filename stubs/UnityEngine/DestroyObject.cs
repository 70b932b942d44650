// Stand-in for Unity's obsolete Object.DestroyObject: the same as Destroy.
namespace UnityEngine
{
    public partial class Object
    {
        public static void DestroyObject(Object obj) { Destroy(obj); }
    }
}
