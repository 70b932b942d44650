// Stand-in for Unity's ParticleSystem, Mesh and MeshFilter: playing is tracked; meshes are
// assigned by reference.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }

        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }
}
