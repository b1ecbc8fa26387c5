/*
 * Holds a key array to edit and shows each key's name on its label. It hands the array to
 * KeyBindings on Save.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Key binding settings: one label per KeyBindings action; Rebind waits for the next key.
/// </summary>
public class SettingsKeyBinding : SettingsBase
{
    [SerializeField]
    private Text[] keyLabels;
    private KeyCode[] keys;
    private int rebinding = -1;

    void Start()
    {
        Load();
    }

    public override void Load()
    {
        keys = KeyBindings.Instance.Keys;
        Loaded();
    }

    public override void Reset()
    {
        // Cloned so that rebinding later changes this array and not the defaults.
        keys = (KeyCode[])KeyBindings.Defaults.Clone();
        Changed();
    }

    protected override void Apply()
    {
        KeyBindings.Instance.Keys = keys;
    }

    /// <summary>
    /// The base on/off labels are not drawn, since this group sets no options.
    /// </summary>
    protected override void Show()
    {
        for (int i = 0; keyLabels != null && i < keyLabels.Length && i < keys.Length; i++)
        {
            // The action waiting for a key shows three dots until the callback below fills it in.
            SetText(keyLabels[i], i == rebinding ? "..." : keys[i].ToString());
        }
    }

    public void Rebind(int action)
    {
        rebinding = action;
        Show();
        KeyBindings.Instance.CatchNextKey(key =>
        {
            keys[action] = key;
            rebinding = -1;
            Changed();
        });
    }
}
