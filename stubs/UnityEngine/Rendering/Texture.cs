// Stand-in for Unity's textures and sprites (UnityEngine): sizes and a real pixel array; nothing is drawn.
using System;
namespace UnityEngine
{
    public enum TextureFormat { RGB24 }
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public static void SetGlobalAnisotropicFilteringLimits(int forcedMin, int globalMax) { }
    }
    public class Texture2D : Texture
    {
        Color[] pixels = new Color[0];
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Copies as many colors as fit; Unity rejects an array whose length is wrong.
        /// </summary>
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        /// <summary>
        /// Empty; Unity copies pixels from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
}
