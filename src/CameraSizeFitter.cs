/*
 * Singleton that, on the first Init call only, fits the main camera's orthographic size to the
 * screen aspect, records the visible area in world units, and rescales then deactivates every
 * other enabled camera.
 */
using UnityEngine;

namespace BAT
{
    public class CameraSizeFitter : Singleton<CameraSizeFitter>
    {
        Vector2 sizeInUnits;

        public Vector2 ReferenceResolution = new Vector2(1334, 750);
        public int PPU = 100;

        public Vector2 SizeInUnits
        {
            get { return sizeInUnits; }
            set { sizeInUnits = value; }
        }

        public bool IsInited { get; private set; }

        public void Init()
        {
            
            if (IsInited)
                return;

            IsInited = true;

            float rRatio = ReferenceResolution.x / ReferenceResolution.y;

            var main = Camera.main;

            float cRatio = (float)Screen.width / Screen.height;
            // Portrait screens are inverted so the ratio is long side over short side, never below
            // 1.
            if (cRatio < 1f)
                cRatio = 1f / cRatio;

            float rel = cRatio / rRatio;

            main.orthographicSize /= rel;

            // Full view width and height: orthographic size is half the height, so size 4 with
            // ratio 2 gives 16 by 8.
            SizeInUnits = new Vector2(main.orthographicSize * cRatio, main.orthographicSize) * 2;

            var allCams = Camera.allCameras;
            foreach (var cam in allCams)
            {
                if (cam == main)
                {
                    continue;
                }

                cam.orthographicSize /= rel;
                cam.gameObject.SetActive(false);
            }
        }
    }
}
