using System;
using IceEngine;
using UnityEngine;

/// <summary>
/// The keyboard key of the game's one action, Menu, kept in PlayerPrefs. Update (run by Game every
/// frame) catches the next key while it is being rebound, and otherwise makes the menu key go back.
/// </summary>
public class KeyBindings
{
    public static readonly string[] Actions = { "Menu" };
    public static readonly KeyCode[] Defaults = { KeyCode.Escape };

    private static KeyBindings instance;
    public static KeyBindings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new KeyBindings();
            }
            return instance;
        }
    }

    private readonly KeyCode[] keys = new KeyCode[Actions.Length];
    private Action<KeyCode> onKeyCaught;

    private KeyBindings()
    {
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = (KeyCode)PlayerPrefs.GetInt("Key" + Actions[i], (int)Defaults[i]);
        }
    }

    public KeyCode[] Keys
    {
        get { return (KeyCode[])keys.Clone(); }
        set
        {
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = value[i];
                PlayerPrefs.SetInt("Key" + Actions[i], (int)value[i]);
            }
            PlayerPrefs.Save();
        }
    }

    public bool GetKeyDown(string action)
    {
        return onKeyCaught == null && Input.GetKeyDown(keys[Array.IndexOf(Actions, action)]);
    }

    /// <summary>
    /// Hands the next key pressed to the callback instead of the game.
    /// </summary>
    public void CatchNextKey(Action<KeyCode> callback)
    {
        onKeyCaught = callback;
    }

    public void Update()
    {
        if (onKeyCaught != null)
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (key != KeyCode.None && Input.GetKeyDown(key))
                {
                    Action<KeyCode> caught = onKeyCaught;
                    onKeyCaught = null;
                    caught(key);
                    return;
                }
            }
            return;
        }
        if (GetKeyDown("Menu") && ScreenManager.Instance != null && !ScreenManager.Instance.Transition)
        {
            ScreenManager.Instance.Back();
        }
    }
}
