// Stand-in for UnityEngine.BoxCollider2D (Unity engine): a box collider's size, no physics.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }
}
