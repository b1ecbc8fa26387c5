// Stand-in for Unity's Screen, QualitySettings and Cursor (UnityEngine): plain settings with a 1920x1080 screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
    public static class QualitySettings
    {
        public static readonly string[] names = { "Level 1", "Level 2", "Level 3", "Level 4", "Level 5", "Level 6" };
        public static int vSyncCount = 1, antiAliasing;
        /// <summary>
        /// Does nothing here, while Unity switches to the given quality level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
