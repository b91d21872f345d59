/*
 * On start, shrinks this object's camera orthographic size by how much wider the screen is than
 * the reference; e.g. 2436x1125 against 1334x750 gives 2.165/1.779 ≈ 1.22, turning size 5 into
 * about 4.1.
 */
using UnityEngine;

namespace BAT{
    public class CameraOrthoSizeFitter : MonoBehaviour
    {
        public Vector2 ReferenceResolution = new Vector2(1334, 750);

        void Start()
        {
            var camera = GetComponent<Camera>();

            float cRatio = (float)Screen.width / Screen.height;
            if (cRatio < 1.0f)
                cRatio = 1.0f / cRatio;

            float rRatio = ReferenceResolution.x / ReferenceResolution.y;
            float rel = cRatio / rRatio;

            camera.orthographicSize /= rel;
        }
    }
}
