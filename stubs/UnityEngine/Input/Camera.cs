// Engine stand-in: Camera with a plain pinhole (or orthographic) projection from its transform onto
// the Screen; it looks along its forward axis and renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>The camera rendering now: none, as nothing renders.</summary>
        public static Camera current { get { return null; } }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>World units per pixel at distance 1 (perspective) or at any distance (orthographic).</summary>
        private float UnitsPerPixel
        {
            get
            {
                var halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                return halfHeight / (Screen.height * 0.5f);
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var scale = orthographic || local.z == 0f ? 1f : local.z;
            return new Vector3(Screen.width * 0.5f + local.x / scale / UnitsPerPixel,
                Screen.height * 0.5f + local.y / scale / UnitsPerPixel, local.z);
        }

        /// <summary>The world point at the screen point, position.z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var scale = orthographic ? 1f : position.z;
            var local = new Vector3((position.x - Screen.width * 0.5f) * UnitsPerPixel * scale,
                (position.y - Screen.height * 0.5f) * UnitsPerPixel * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            var direction = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, direction);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static float dpi { get { return 160f; } }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }
}
