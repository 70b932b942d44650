// Stand-in for UnityEngine.SpriteRenderer: holds the sprite it draws (drawing itself is empty).
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }
}
