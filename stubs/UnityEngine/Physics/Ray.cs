// Stand-in for Unity's Ray and RaycastHit (UnityEngine): plain ray values and hit records.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 d;
        public Vector3 origin;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; d = direction.normalized; }
        public Vector3 direction { get { return d; } set { d = value.normalized; } }
        public Vector3 GetPoint(float distance) => origin + d * distance;
    }
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
