// Stand-in for UnityEngine.SpriteRenderer (Unity engine): a sprite and its tint as plain values.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
}
