// Stand-in for UnityEngine.Physics2D (Unity engine): there is no physics here, so rays hit nothing.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray) => new RaycastHit2D();
    }
}
