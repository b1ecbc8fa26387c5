// Stand-in for Unity's Terrain and TerrainData (UnityEngine): a heightmap with a size; nothing is drawn.
using System.Linq;
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public static Terrain activeTerrain => FindObjectsOfType<Terrain>().FirstOrDefault(t => t.enabled);
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            Vector3 p = worldPosition - transform.position, s = terrainData.size;
            return terrainData.GetInterpolatedHeight(s.x != 0f ? p.x / s.x : 0f, s.z != 0f ? p.z / s.z : 0f);
        }
    }
    public class TerrainData : Object
    {
        float[,] heights = new float[1, 1];
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        /// <summary>
        /// Takes any size as given; Unity rounds the resolution to a power of two plus one.
        /// </summary>
        public int heightmapResolution { get { return heights.GetLength(0); } set { heights = new float[value, value]; } }
        public void SetHeights(int xBase, int yBase, float[,] h)
        {
            for (int y = 0; y < h.GetLength(0); y++) for (int x = 0; x < h.GetLength(1); x++) heights[yBase + y, xBase + x] = Mathf.Clamp01(h[y, x]);
        }
        float At(int x, int y) { int n = heightmapResolution - 1; return heights[Mathf.Clamp(y, 0, n), Mathf.Clamp(x, 0, n)] * size.y; }
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (heightmapResolution - 1), fy = Mathf.Clamp01(y) * (heightmapResolution - 1);
            int x0 = (int)fx, y0 = (int)fy; float tx = fx - x0, ty = fy - y0;
            return Mathf.Lerp(Mathf.Lerp(At(x0, y0), At(x0 + 1, y0), tx), Mathf.Lerp(At(x0, y0 + 1), At(x0 + 1, y0 + 1), tx), ty);
        }
    }
}
