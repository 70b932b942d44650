// Stand-in for Unity's physics and rendering calls: a Rigidbody moves its transform directly
// (no simulation); Graphics.Blit draws nothing.
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public void MovePosition(Vector3 target) { transform.position = target; }
        public void MoveRotation(Quaternion target) { transform.rotation = target; }
        /// <summary>
        /// Unity applies this force to the body in the next physics step; here it is ignored, so
        /// velocity and position stay unchanged.
        /// </summary>
        public void AddForce(Vector3 force) { }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }
}
