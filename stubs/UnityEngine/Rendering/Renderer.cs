// Stand-in for Unity's renderers and meshes (UnityEngine): keep their data; nothing is drawn.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [System.NonSerialized] bool instanced;
        public Material material
        {
            get { if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); instanced = true; } return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv;
        /// <summary>
        /// Leaves uv as it was, unlike Unity, where Clear drops all vertex data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        public void MarkDynamic() { }
        /// <summary>
        /// Empty here; Unity recomputes the bounds from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
        /// <summary>
        /// Empty; Unity recomputes the normals.
        /// </summary>
        public void RecalculateNormals() { }
    }
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public float startWidth = 1f, endWidth = 1f;
        public void SetPosition(int index, Vector3 p) { while (points.Count <= index) points.Add(Vector3.zero); points[index] = p; }
        public Vector3 GetPosition(int index) => points[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
    public class TextMesh : Component { public string text = ""; }
}
