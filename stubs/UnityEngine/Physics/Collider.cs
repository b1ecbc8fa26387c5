// Stand-in for Unity's colliders, Rigidbody and Collision (UnityEngine): shapes a ray can hit; no simulation.
using System;
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        internal abstract bool Hit(Ray ray, out float distance);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override bool Hit(Ray ray, out float distance)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation); Vector3 s = transform.lossyScale;
            Vector3 e = new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), size.z * Math.Abs(s.z));
            return new Bounds(Vector3.zero, e).IntersectRay(new Ray(inv * (ray.origin - transform.TransformPoint(center)), inv * ray.direction), out distance);
        }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 s = transform.lossyScale, oc = ray.origin - transform.TransformPoint(center);
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            float b = Vector3.Dot(oc, ray.direction), disc = b * b - oc.sqrMagnitude + r * r, q = (float)Math.Sqrt(Math.Max(disc, 0f));
            // A ray starting inside the sphere hits its far surface here; Unity's raycasts do not
            // detect colliders that contain the origin.
            distance = -b - q < 0f ? -b + q : -b - q;
            return disc >= 0f && distance >= 0f;
        }
    }
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
    }
    public class Collision { }
}
