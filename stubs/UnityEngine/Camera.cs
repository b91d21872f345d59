// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera's size and its screen/world maths, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Half the visible height in world units; Unity's default is 5.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// The first enabled camera on an active object, preferring one named "Main Camera" (the
        /// object Unity tags MainCamera); null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera camera in cameras)
                {
                    if (camera.gameObject.name == "Main Camera")
                        return camera;
                }
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        /// <summary>Every enabled camera on an active object.</summary>
        public static Camera[] allCameras
        {
            get
            {
                var result = new List<Camera>();
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled)
                        result.Add(camera);
                }
                return result.ToArray();
            }
        }

        private float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>Pixels from the bottom-left corner; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = position - transform.position;
            return new Vector3(
                local.x / UnitsPerPixel + Screen.width * 0.5f,
                local.y / UnitsPerPixel + Screen.height * 0.5f,
                local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3(
                origin.x + (position.x - Screen.width * 0.5f) * UnitsPerPixel,
                origin.y + (position.y - Screen.height * 0.5f) * UnitsPerPixel,
                origin.z + position.z);
        }
    }
}
