// Stand-in for Unity's Camera (UnityEngine): draws nothing; a plain pinhole model maps screen and world points.
using System;
using System.Linq;
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, depth;
        public bool orthographic;
        public RenderTexture targetTexture;
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Falls back to any enabled camera when none is tagged MainCamera; Unity's
                // Camera.main gives null then.
                return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }
        int W => targetTexture != null ? targetTexture.width : Screen.width;
        int H => targetTexture != null ? targetTexture.height : Screen.height;
        Vector2 Half
        {
            get { float a = H > 0 ? (float)W / H : 1f; return orthographic ? new Vector2(orthographicSize * a, orthographicSize) : new Vector2(a, 1f) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }
        }
        /// <summary>
        /// Draws nothing; Unity renders the camera's view.
        /// </summary>
        public void Render() { }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector2 h = Half; float x = (p.x / W * 2f - 1f) * h.x, y = (p.y / H * 2f - 1f) * h.y;
            Quaternion r = transform.rotation;
            return orthographic ? new Ray(transform.position + r * new Vector3(x, y, 0f), r * Vector3.forward) : new Ray(transform.position, r * new Vector3(x, y, 1f));
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position); Vector2 h = Half;
            float d = orthographic ? 1f : l.z;
            return new Vector3((l.x / (d * h.x) + 1f) / 2f * W, (l.y / (d * h.y) + 1f) / 2f * H, l.z);
        }
    }
}
