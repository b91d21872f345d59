// Stand-in for UnityEngine.SpriteRenderer (Unity engine): a sprite and its tint as plain values.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
