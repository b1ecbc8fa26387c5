/*
 * Keeps index copies of the graphics values from Configure and steps them from the panel's
 * buttons, wrapping around at either end. On Save it writes them back and applies them to Unity's
 * quality and screen settings. Aspect ratio and resolution go together: each aspect index picks a
 * row of resolutions, and the static helpers match a screen size to the nearest pair of indexes.
 */
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Graphics settings: options full screen, vsync, ambient occlusion, tilt shift; aspect ratio,
/// resolution, quality level, anti-aliasing, anisotropic filtering and texture quality.
/// </summary>
public class SettingsGraphics : SettingsBase
{
    /// <summary>
    /// Configure stores indexes into these tables, not the sample counts or filter levels
    /// themselves.
    /// </summary>
    public static int[] antiAliasTable = { 0, 2, 4, 8 };
    public static int[] anisoLevels = { 1, 2, 4, 8, 16 };
    private static readonly Vector2[] aspectRatios = { new Vector2(4, 3), new Vector2(16, 9), new Vector2(16, 10) };
    /// <summary>
    /// There is one row for each entry of aspectRatios, in the same order.
    /// </summary>
    private static readonly Vector2[][] resolutions = {
        new Vector2[] { new Vector2(800, 600), new Vector2(1024, 768), new Vector2(1280, 960), new Vector2(1600, 1200) },
        new Vector2[] { new Vector2(1280, 720), new Vector2(1366, 768), new Vector2(1600, 900), new Vector2(1920, 1080), new Vector2(2560, 1440), new Vector2(3840, 2160) },
        new Vector2[] { new Vector2(1280, 800), new Vector2(1440, 900), new Vector2(1680, 1050), new Vector2(1920, 1200), new Vector2(2560, 1600) }
    };
    private static readonly string[] textureQualities = { "#HIGH", "#MEDIUM", "#LOW" };

    [SerializeField]
    private Text resolutionLabel;
    [SerializeField]
    private Text qualityLabel;
    [SerializeField]
    private Text antiAliasLabel;
    [SerializeField]
    private Text anisoLabel;
    [SerializeField]
    private Text textureLabel;
    private int aspect, resolution, quality, antiAlias, aniso, texture;

    /// <summary>
    /// The aspect ratio closest to the width and height.
    /// </summary>
    public static int GetAspectRatioIndex(int width, int height)
    {
        int best = 0;
        for (int i = 1; i < aspectRatios.Length; i++)
        {
            // Only a strictly closer ratio replaces the best one, so ties keep the earlier entry.
            // For example, 1920 x 1080 gives 1.78, which picks 16:9 at index 1.
            if (Mathf.Abs(Ratio(aspectRatios[i]) - width / (float)height) < Mathf.Abs(Ratio(aspectRatios[best]) - width / (float)height))
            {
                best = i;
            }
        }
        return best;
    }

    /// <summary>
    /// The resolution of the aspect ratio whose width is closest to the width.
    /// </summary>
    public static int GetResolutionIndex(int aspectIndex, int width, int height)
    {
        Vector2[] list = resolutions[Mathf.Clamp(aspectIndex, 0, resolutions.Length - 1)];
        int best = 0;
        for (int i = 1; i < list.Length; i++)
        {
            // Height is not compared. In the 16:9 row, a width of 1700 is 100 from 1600 and 220
            // from 1920, so index 2, 1600 x 900, wins.
            if (Mathf.Abs(list[i].x - width) < Mathf.Abs(list[best].x - width))
            {
                best = i;
            }
        }
        return best;
    }

    public static Vector2 GetResolution(int aspectIndex, int resolutionIndex)
    {
        Vector2[] list = resolutions[Mathf.Clamp(aspectIndex, 0, resolutions.Length - 1)];
        // Both indexes are clamped, so a stored index past the end of a row, such as 9 with 4:3,
        // gives that row's last entry, 1600 x 1200.
        return list[Mathf.Clamp(resolutionIndex, 0, list.Length - 1)];
    }

    private static float Ratio(Vector2 v)
    {
        return v.x / v.y;
    }

    public override void Load()
    {
        Configure c = Configure.Instance;
        options = new bool[] { c.FullScreen, c.VSync, c.AmbientOcculsion, c.TiltShift };
        aspect = c.AspectIndex;
        resolution = c.ResolutionIndex;
        quality = c.ShadowQuality;
        antiAlias = c.AntiAlias;
        aniso = c.AnisoIndex;
        texture = c.TextureQuality;
        Loaded();
    }

    public override void Reset()
    {
        // Vsync keeps whatever Unity currently uses, and the aspect and resolution come from the
        // current screen size.
        options = new bool[] { true, QualitySettings.vSyncCount == 1, true, true };
        aspect = GetAspectRatioIndex(Screen.width, Screen.height);
        resolution = GetResolutionIndex(aspect, Screen.width, Screen.height);
        quality = 3;
        // Indexes 3 and 4 are the last entries of their tables, 8x anti-aliasing and 16x
        // filtering. Texture 0 is the high setting.
        antiAlias = 3;
        aniso = 4;
        texture = 0;
        Changed();
    }

    /// <summary>
    /// Stores the values in Configure and applies them as Configure.Load does.
    /// </summary>
    protected override void Apply()
    {
        Configure c = Configure.Instance;
        c.FullScreen = options[0];
        c.VSync = options[1];
        c.AmbientOcculsion = options[2];
        c.TiltShift = options[3];
        c.AspectIndex = aspect;
        c.ResolutionIndex = resolution;
        c.ScreenResolution = GetResolution(aspect, resolution);
        c.ShadowQuality = quality;
        c.AntiAlias = antiAlias;
        c.AnisoIndex = aniso;
        c.TextureQuality = texture;
        // The quality level is set first because applying it also sets vsync and anti-aliasing,
        // which the next two lines then override with the chosen values.
        QualitySettings.SetQualityLevel(quality, true);
        QualitySettings.vSyncCount = c.VSync ? 1 : 0;
        QualitySettings.antiAliasing = antiAliasTable[antiAlias];
        Texture.SetGlobalAnisotropicFilteringLimits(1, anisoLevels[aniso]);
        Screen.SetResolution((int)c.ScreenResolution.x, (int)c.ScreenResolution.y, c.FullScreen);
    }

    protected override void Show()
    {
        base.Show();
        Vector2 r = GetResolution(aspect, resolution);
        SetText(resolutionLabel, r.x + " x " + r.y);
        SetText(qualityLabel, QualitySettings.names[quality]);
        SetText(antiAliasLabel, antiAliasTable[antiAlias] == 0 ? Translate.String("#OFF") : antiAliasTable[antiAlias] + "x");
        SetText(anisoLabel, anisoLevels[aniso] + "x");
        SetText(textureLabel, Translate.String(textureQualities[texture]));
    }

    private static int Step(int value, int step, int count)
    {
        // Adding count after the first modulo keeps negative steps in range. With value 0, step -1
        // and count 4, the first modulo gives -1 and the result is 3.
        return ((value + step) % count + count) % count;
    }

    public void ChangeAspectRatio(int step)
    {
        // The old width is kept so the new row lands on its closest resolution. For example, 1920
        // x 1080 stepped to 16:10 becomes 1920 x 1200, and stepping on from 16:10 wraps to 4:3 and
        // gives 1600 x 1200.
        Vector2 r = GetResolution(aspect, resolution);
        aspect = Step(aspect, step, aspectRatios.Length);
        resolution = GetResolutionIndex(aspect, (int)r.x, (int)r.y);
        Changed();
    }

    public void ChangeResolution(int step)
    {
        resolution = Step(resolution, step, resolutions[aspect].Length);
        Changed();
    }

    public void ChangeQuality(int step)
    {
        quality = Step(quality, step, QualitySettings.names.Length);
        Changed();
    }

    public void ChangeAntiAlias(int step)
    {
        antiAlias = Step(antiAlias, step, antiAliasTable.Length);
        Changed();
    }

    public void ChangeAniso(int step)
    {
        aniso = Step(aniso, step, anisoLevels.Length);
        Changed();
    }

    public void ChangeTextureQuality(int step)
    {
        texture = Step(texture, step, textureQualities.Length);
        Changed();
    }
}
