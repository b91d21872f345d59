// Stand-in for UnityEngine.Collider2D (Unity engine): a 2D collider's shape values, no physics.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }
}
