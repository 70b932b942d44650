// Stands in for UnityEngine.SpriteRenderer: a component that holds the sprite it would draw.
namespace UnityEngine
{
    public partial class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }
}
