// Stand-in for UnityEngine.Space and Transform.Rotate(euler, relativeTo): Self turns in the local
// frame, World in the world frame.
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public partial class Transform
    {
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) Rotate(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }
}
