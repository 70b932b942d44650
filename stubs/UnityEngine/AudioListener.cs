// Stand-in for Unity's AudioListener (the point sound is heard from: it hears nothing) and the
// Camera's viewport ray.
namespace UnityEngine
{
    public partial class AudioListener : Behaviour
    {
    }

    public partial class Camera
    {
        public Ray ViewportPointToRay(Vector3 position)
        {
            return ScreenPointToRay(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }
    }
}
