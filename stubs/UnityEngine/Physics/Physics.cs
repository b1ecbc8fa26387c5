// Stand-in for Unity's Physics and LayerMask (UnityEngine): raycasts against box and sphere colliders, a fixed layer table.
using System;
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Raycast(new Ray(origin, direction), out hit, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, ~0);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default(RaycastHit); bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float d;
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0 || !c.Hit(ray, out d) || d > maxDistance || found && d >= hit.distance) continue;
                hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) }; found = true;
            }
            return found;
        }
    }
    public struct LayerMask
    {
        /// <summary>
        /// A fixed layer list here; Unity reads layer names from the project's settings.
        /// </summary>
        static readonly string[] names = { "Default", "UI", "Outline", "VRDrillHandle" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }
}
