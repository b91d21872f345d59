using UnityEngine;

namespace MelviZa.UnityExtention {
    /// <summary>
    /// Shortcuts that change one coordinate of a transform.
    /// </summary>
    public static class TransformExtension {
        public static void SetLocalPositionX(this Transform transform, float x) {
            var p = transform.localPosition;
            p.x = x;
            transform.localPosition = p;
        }
    }
}
