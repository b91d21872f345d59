// Stand-in for UnityEngine.Physics2D (Unity engine): no physics; a ray hits the first active box collider whose box holds its origin.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray)
        {
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                Vector3 scale = box.transform.lossyScale;
                Vector3 center = box.transform.position + new Vector3(box.offset.x * scale.x, box.offset.y * scale.y, 0f);
                if (box.enabled && Mathf.Abs(ray.origin.x - center.x) <= Mathf.Abs(box.size.x * scale.x) / 2f
                    && Mathf.Abs(ray.origin.y - center.y) <= Mathf.Abs(box.size.y * scale.y) / 2f)
                {
                    return new RaycastHit2D { collider = box };
                }
            }
            return new RaycastHit2D();
        }
    }
}
