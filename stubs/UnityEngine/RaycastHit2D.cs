// Stand-in for UnityEngine.RaycastHit2D (Unity engine): the result of a 2D ray query.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        /// <summary>The collider hit; null when the ray hit nothing.</summary>
        public Collider2D collider { get; set; }
    }
}
