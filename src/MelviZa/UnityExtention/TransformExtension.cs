/*
 * Transform extensions that set one localPosition coordinate, or reparent a transform and then
 * place and scale it in its new parent's space.
 */
using UnityEngine;

namespace MelviZa.UnityExtention {
    /// <summary>
    /// Shortcuts that change one coordinate of a transform.
    /// </summary>
    public static class TransformExtension {
        public static void SetLocalPositionX(this Transform transform, float x) {
            var p = transform.localPosition;
            // localPosition returns a Vector3 struct, so the copy is changed and then assigned
            // back.
            p.x = x;
            transform.localPosition = p;
        }

        public static void SetParent(this Transform transform, Transform parent, Vector3 localPosition) {
            // Unity's SetParent keeps the world position, and the next line then overrides the
            // local position.
            transform.SetParent(parent);
            transform.localPosition = localPosition;
        }

        public static void SetParent(this Transform transform, Transform parent, Vector3 localPosition, Vector3 localScale) {
            transform.SetParent(parent, localPosition);
            transform.localScale = localScale;
        }
    }
}
