using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game settings: language; options weight in lbs, distance in feet, temperature in Fahrenheit,
/// 12-hour clock, rotating minimap, RTS camera, fish fights, rod move toggle, tutorials; chat
/// timeout and zoom speed.
/// </summary>
public class SettingsMisc : SettingsBase
{
    private static readonly string[] languages = { "en", "fi", "zh-cn", "jp", "kr", "ru" };
    private static readonly string[] languageNames = { "English", "Suomi", "简体中文", "日本語", "한국어", "Русский" };

    [SerializeField]
    private Text languageLabel;
    [SerializeField]
    private Text chatTimeoutLabel;
    [SerializeField]
    private Text zoomSpeedLabel;
    private int language;
    private string loadedLanguage;
    private int chatTimeout;
    private float zoomSpeed;

    /// <summary>
    /// Whether the saved language differs from the one shown when the settings were opened.
    /// </summary>
    public bool LanguageChanged
    {
        get { return loadedLanguage != null && Configure.Instance.Language != loadedLanguage; }
    }

    public override void Load()
    {
        Configure c = Configure.Instance;
        options = new bool[] { c.WeightInLBs, c.DistanceInFeet, c.TemperatureInFahrenheit, c.TimeFormatIndex == 1,
            c.RotateMinimapSetting, c.RTSCamera, c.FishFights, c.RodMoveToggle, c.Tutorials };
        loadedLanguage = c.Language;
        language = Math.Max(0, Array.IndexOf(languages, c.Language));
        chatTimeout = c.ChatTimeout;
        zoomSpeed = c.ZoomSpeed;
        Loaded();
    }

    /// <summary>
    /// Resets the options to their first-start values; the language stays.
    /// </summary>
    public override void Reset()
    {
        options = new bool[] { false, false, false, false, true, true, true, false, true };
        chatTimeout = 20;
        zoomSpeed = 5f;
        Changed();
    }

    protected override void Apply()
    {
        Configure c = Configure.Instance;
        c.WeightInLBs = options[0];
        c.DistanceInFeet = options[1];
        c.TemperatureInFahrenheit = options[2];
        c.TimeFormatIndex = options[3] ? 1 : 0;
        c.RotateMinimapSetting = options[4];
        c.RTSCamera = options[5];
        c.FishFights = options[6];
        c.RodMoveToggle = options[7];
        c.Tutorials = options[8];
        c.ChatTimeout = chatTimeout;
        c.ZoomSpeed = zoomSpeed;
        if (c.Language != languages[language])
        {
            c.Language = languages[language];
        }
    }

    protected override void Show()
    {
        base.Show();
        SetText(languageLabel, languageNames[language]);
        SetText(chatTimeoutLabel, chatTimeout + " s");
        SetText(zoomSpeedLabel, zoomSpeed.ToString("0"));
    }

    public void ChangeLanguage(int step)
    {
        language = ((language + step) % languages.Length + languages.Length) % languages.Length;
        Changed();
    }

    public void ChangeChatTimeout(int step)
    {
        chatTimeout = Mathf.Clamp(chatTimeout + step, 5, 120);
        Changed();
    }

    public void ChangeZoomSpeed(float step)
    {
        zoomSpeed = Mathf.Clamp(zoomSpeed + step, 1f, 10f);
        Changed();
    }
}
