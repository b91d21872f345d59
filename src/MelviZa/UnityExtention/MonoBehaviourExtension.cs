/*
 * Extension helpers that move and reparent a MonoBehaviour's transform and set a GameObject's
 * layer recursively.
 */
using UnityEngine;

namespace MelviZa.UnityExtention {
    public static class MonoBehaviourExtension {
        /// <summary>
        /// Set World Pos Object
        /// </summary>
        public static void SetWorldPosition(this MonoBehaviour monoBehaviour, Vector3 position) {
            monoBehaviour.transform.position = position;
        }
        public static void SetLocalPositionX(this MonoBehaviour monoBehaviour, float positionX)
        {
            monoBehaviour.transform.SetLocalPositionX(positionX);
        }
        /// <summary>
        /// Keeps the current z and replaces only x and y.
        /// </summary>
        public static void SetWorldPosition(this MonoBehaviour monoBehaviour, float x, float y) {
            var v = monoBehaviour.transform.position;
            v.x = x;
            v.y = y;
            monoBehaviour.SetWorldPosition(v);
        }

        /// <summary>
        /// Each null argument keeps that axis. From (1, 2, 3), passing x: 5 gives (5, 2, 3), which
        /// is also returned.
        /// </summary>
        public static Vector3 SetPositionWorld(this MonoBehaviour monoBehaviour, float? x = null, float? y = null, float? z = null)
        {
            var pos = monoBehaviour.transform.position;
            pos.x = x.HasValue ? x.Value : pos.x;
            pos.y = y.HasValue ? y.Value : pos.y;
            pos.z = z.HasValue ? z.Value : pos.z;
            monoBehaviour.transform.position = pos;
            return pos;
        }
        
        /// <summary>
        /// Uses Transform.SetParent's default, which keeps the world position.
        /// </summary>
        public static void SetParent(this MonoBehaviour monoBehaviour, Transform parentTransform) {
            monoBehaviour.transform.SetParent(parentTransform);
        }
        /// <summary>
        /// The world position is kept at first, then localPosition overwrites it. The result
        /// therefore depends only on the new parent and the given offset.
        /// </summary>
        public static void SetParent(this MonoBehaviour monoBehaviour, Transform parentTransform, Vector3 localPosition) {
            monoBehaviour.transform.SetParent(parentTransform);
            monoBehaviour.transform.localPosition = localPosition;
        }

        /// <summary>
        /// Applies the layer to the object and, by recursion, to every descendant. A null object is
        /// ignored.
        /// </summary>
        public static void SetLayer(this GameObject gameObject, int layer)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.layer = layer;

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                if (gameObject.transform.GetChild(i) == null)
                {
                    continue;
                }

                gameObject.transform.GetChild(i).gameObject.SetLayer(layer);
            }
        }
    }
}
