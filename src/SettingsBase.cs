using System;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One group of the settings popup: shows the Configure values of its group on its panel, changes
/// them, and saves or resets them.
/// </summary>
public abstract class SettingsBase : MonoBehaviour
{
    /// <summary>
    /// Raised whenever a group saves its settings.
    /// </summary>
    public static event Action onSettingsSaved;

    public GameObject myPanel;

    /// <summary>
    /// Labels of the group's on/off options, in the order of <see cref="options"/>.
    /// </summary>
    [SerializeField]
    protected Text[] optionLabels;
    protected bool[] options = new bool[0];

    public bool HasChanged { get; private set; }

    public abstract void Load();
    public abstract void Reset();
    protected abstract void Apply();

    public void Save()
    {
        Apply();
        HasChanged = false;
        Show();
        if (onSettingsSaved != null)
        {
            onSettingsSaved();
        }
    }

    public void Toggle(int option)
    {
        options[option] = !options[option];
        Changed();
    }

    protected void Loaded()
    {
        HasChanged = false;
        Show();
    }

    protected void Changed()
    {
        HasChanged = true;
        Show();
    }

    protected virtual void Show()
    {
        for (int i = 0; optionLabels != null && i < optionLabels.Length && i < options.Length; i++)
        {
            SetText(optionLabels[i], Translate.String(options[i] ? "#ON" : "#OFF"));
        }
    }

    protected static void SetText(Text label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    protected static string Percent(float value)
    {
        return Mathf.RoundToInt(value * 100f) + " %";
    }
}
